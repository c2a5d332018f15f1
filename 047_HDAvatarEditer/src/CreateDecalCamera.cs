/*
 * Builds an off-screen decal compositing rig under one root. The root holds a
 * CreateMeshInDecalCamera, a hidden quad with a DecalTexShader material, an orthographic camera
 * carrying DecalCamera, and an empty DecalObj. A DecalMat made from DecalTextureShader is handed
 * to the target as well. The root is moved 1,000,000 units above the main camera, so Camera.main
 * must exist. localQuad is static, so ShowQuad acts on the quad from the most recent Create.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class CreateDecalCamera
    {
        public static GameObject localQuad;
        //创建对应的合成类型
        public static  GameObject Create()
        {
            GameObject BgQuad = new GameObject();
            BgQuad.transform.localPosition = Vector3.zero;
            BgQuad.name = "DecalConbineCamera";
            CreateMeshInDecalCamera target = BgQuad.AddComponent<CreateMeshInDecalCamera>();
            localQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
            var  decalCombineShader = UnityEngine.Resources.Load<Shader>("HDAvatarPlugin/Shader/DecalTexShader");
            Material Mat = new Material(decalCombineShader);
            Mat.name = "DecalCombineMat";
            localQuad.GetComponent<MeshRenderer>().material = Mat;
            localQuad.transform.SetParent(BgQuad.transform);

        
            var _camera = new GameObject();
            Camera Cam = _camera.AddComponent<Camera>();
            _camera.AddComponent<FlareLayer>();
            Cam.name = "Camera";
            // 512 is a layer bit mask that selects only layer 9.
            Cam.cullingMask = 512;
            Cam.orthographic = true;
            // An orthographic size of 1 makes the view 2 world units tall.
            Cam.orthographicSize = 1;
            Cam.nearClipPlane = 0;
            Cam.farClipPlane = 100;
            Cam.allowHDR = true;
            _camera.transform.SetParent(BgQuad.transform);
        
            DecalCamera decalCamera = _camera.AddComponent<DecalCamera>();
            decalCamera.Target = target;

            var decalMaterialShader = UnityEngine.Resources.Load<Shader>("HDAvatarPlugin/Shader/DecalTextureShader");
            Material decalMat = new Material(decalMaterialShader);
            decalMat.name = "DecalMat";


            GameObject decalObj = new GameObject();
            decalObj.name = "DecalObj";
            decalObj.transform.SetParent(BgQuad.transform);
        
            // The target gets the camera, the quad's renderer, the decal material and the mesh
            // holder, all of which Create builds here.
            target.CurrentCamera = Cam;
            target.BGQuadRender = localQuad.GetComponent<MeshRenderer>();
            target.mat = decalMat;
            target.MeshObj = decalObj;

            // The quad stays hidden until ShowQuad enables it.
            localQuad.SetActive(false);
            Debug.Log("CreateDecalCameraSuccess");
            BgQuad.transform.localPosition = Camera.main.transform.position + new Vector3(0, 1000000.0f, 0);
            return BgQuad;
        }
        public static void ShowQuad()
        {
            localQuad.SetActive(true);
        }
    }
}
