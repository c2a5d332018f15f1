/*
 * Tests the two kinds of decoration the factory makes. A mesh ornament is placed on a skinned
 * part, snapped onto one of the part's triangles and then turned. A decal is painted into a
 * painter's texture and gets a hit rectangle around its UV point. Each test builds its own objects
 * and destroys them in finally, so no scene object outlives the test.
 */
using DecoratorCore;
using UnityEngine;
using Xunit;

namespace Tests.Decorator
{
    public class DecoratorTests
    {
        [Fact]
        public void MeshOrnamentIsPlacedOnThePartAndSnapsToItsTriangle()
        {
            var part = new GameObject("Shoe");
            // The part sits at z = 2 so the snap shows the part's offset. The triangle's centroid,
            // (0+3+0)/3 and (0+0+3)/3, is (1,1,0), and adding (0,0,2) gives the (1,1,2) checked
            // below.
            part.transform.position = new Vector3(0, 0, 2);
            var mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(3, 0, 0), new Vector3(0, 3, 0) };
            mesh.triangles = new[] { 0, 1, 2 };
            var skin = part.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMesh = mesh;
            part.AddComponent<MeshCollider>().sharedMesh = mesh;
            var prefab = new GameObject("Gem");
            try
            {
                // Creation puts the object at the given point, facing along the given normal
                // (forward equals up). It also sets the object's layer to "Decorator" and adds a
                // MeshCollider.
                var deco = (Decorator_Mesh)DecoratorFactory.CreateDecorator(Decorator_Type.MESH, prefab, new Vector3(5, 5, 5), Vector3.up, skin);

                Assert.Equal(new Vector3(5, 5, 5), deco.obj.position);
                // A direction turned into a rotation carries float error, so this compares within
                // a tolerance rather than exactly.
                Assert.True((deco.obj.forward - Vector3.up).magnitude < 1e-4f);
                Assert.Equal(LayerMask.NameToLayer("Decorator"), deco.obj.gameObject.layer);
                Assert.NotNull(deco.obj.GetComponent<MeshCollider>());

                deco.m_triangleIndex = 0;
                deco.FlushDecoratorPosition();
                Assert.True((deco.obj.position - new Vector3(1, 1, 2)).magnitude < 1e-4f);

                Vector3 before = deco.obj.eulerAngles;
                deco.OnChangeRotation(30);
                // Only the z Euler angle changes, to 30; x and y are kept from before.
                Assert.True(Quaternion.Euler(before.x, before.y, 30) == deco.obj.rotation);
                Object.DestroyImmediate(deco.obj.gameObject);
            }
            finally
            {
                Object.DestroyImmediate(part);
                Object.DestroyImmediate(prefab);
            }
        }

        [Fact]
        public void DecalIsAddedToThePainterWithAHitAreaAroundItsPoint()
        {
            var material = new Material(Shader.Find("Standard"));
            material.mainTexture = new Texture2D(1024, 512);
            var painter = new DecalPainter(material);
            // The decal is given no prefab and no skin; only the painter is used.
            var decal = (Decorator_Decal)DecoratorFactory.CreateDecorator(Decorator_Type.DECAL, null, Vector3.zero, Vector3.up, null, painter);
            try
            {
                Assert.False(painter.HasDecal());
                decal.PaintToPart(new Texture2D(8, 8), new Vector2(0.5f, 0.25f));

                Assert.True(painter.HasDecal());
                Assert.Equal(new Vector2(0.5f, 0.25f), decal.GetDecalInfo().xy);
                // The hit area is 100 texels square, centred on the point and converted to UV.
                // Half-width is 50/1024 ≈ 0.049 and half-height is 50/512 ≈ 0.098, so the
                // rectangle starts at about (0.451, 0.152).
                Assert.Equal(new Rect(0.5f - 50f / 1024, 0.25f - 50f / 512, 100f / 1024, 100f / 512), decal.hitRect);
                // An unknown decorator type name yields null rather than an exception.
                Assert.Null(DecoratorFactory.CreateDeco("Decorator_Unknown"));
            }
            finally
            {
                // Painting leaves an object with this name in the scene, which is removed here.
                Object.DestroyImmediate(GameObject.Find("TextureCombineObj1111"));
            }
        }
    }
}
