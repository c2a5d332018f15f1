/*
 * Shows a web view's texture on a 3D plane mesh and turns mouse input into page pixel coordinates.
 * The mouse position is hit-tested against this object's collider with a physics ray from the main
 * camera. The hit point is then projected onto the plane edges taken from fixed mesh vertex
 * indices and scaled to the page's Width and Height. Presses set a shared down flag and
 * last-position state that the release and move handlers read.
 */
using UnityEngine;

namespace CEF
{
    [RequireComponent(typeof(Plane))]
    class NdWebUIPlane : NdWebContent
    {
        /// <summary>
        /// The mesh instance from MeshFilter; it is the source of the corner vertices.
        /// </summary>
        private Mesh _mesh;
        private MeshRenderer _renderer;

        private void Awake()
        {
            _renderer = GetComponent<MeshRenderer>();
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null)
                _mesh = mf.mesh;
            if (_renderer != null)
                _renderer.material.mainTextureScale = new Vector2(-1, 1);
        }

        public override void Render()
        {
            if (_renderer == null || webView == null)
                return;
            if (!webView.IsLoaded)
                return;
            // The texture is reassigned every frame once loaded, so a texture the view replaces is
            // picked up. Point filtering avoids blurring the page pixels.
            _renderer.material.mainTexture = webView.Texture;
            if (_renderer.material.mainTexture != null)
            {
                _renderer.material.mainTexture.filterMode = FilterMode.Point;
            }
        }


        public override bool IsMousePositionInRectangle()
        {
            return IsScreenPositionOnPlaneValid(Input.mousePosition);
        }

        /// <summary>
        /// Presses are forwarded only after a physics ray has hit this plane within 1000 units;
        /// otherwise the earlier down state decides.
        /// </summary>
        protected override void OnMouseKeyDown() 
        {
            Vector2 mapUV = Vector2.zero;
            if (IsScreenPositionOnPlaneValid(Input.mousePosition))
            {
                bMouseDownValid = true;
                mapUV = MappingToPlanePosition();
            }
            if (!bMouseDownValid)
                return;
            lastMousePosition = Input.mousePosition;
            SendMouseKeyEvent((int) mapUV.x, (int) mapUV.y, GetMouseButton(), false, 1);
        }

        protected override void OnMouseKeyUp()
        {
            // Off the plane the release goes to (0,0), but it is still sent, and the down state is
            // always cleared.
            Vector2 mapUV = Vector2.zero;
            if (IsScreenPositionOnPlaneValid(Input.mousePosition))
            {
                mapUV = MappingToPlanePosition();
            }
            bMouseDownValid = false;
            lastMousePosition = Vector3.zero;
            SendMouseKeyEvent((int) mapUV.x, (int) mapUV.y, GetMouseButton(), true, 1);
        }

        protected override void OnMouseKeyMoving()
        {
            // Moves are sent only when the mouse has moved. They are mapped without a hit test on
            // the plane.
            if (lastMousePosition == Input.mousePosition) return;
            lastMousePosition = Input.mousePosition;
            Vector2 mapUV = MappingToPlanePosition();
            SendMouseMoveEvent((int)mapUV.x, (int)mapUV.y);
        }

        protected override void OnMouseWheelEvents()
        {
            if (Input.mouseScrollDelta == Vector2.zero)
                return;
            Vector2 mapUV = Vector2.zero;
            if (IsScreenPositionOnPlaneValid(Input.mousePosition))
            {
                mapUV = MappingToPlanePosition();
            }
           
            // Scroll delta is multiplied by wheelScaletor; if the cursor is off the plane, the
            // wheel event goes to (0,0).
            SendMouseWheelEvent((int) mapUV.x, (int) mapUV.y, Input.mouseScrollDelta*wheelScaletor);
        }

        private Vector2 MappingToPlanePosition()
        {
            Vector3[] planeCornersPos = MeshWorldCorners(_mesh, this.transform);
            // A collapsed width or height edge would divide by zero below, so (0,0) is returned
            // instead.
            if (planeCornersPos[1] == planeCornersPos[0] || planeCornersPos[3] == planeCornersPos[0])
            {
                return Vector2.zero;
            }
            else
            {
                Vector3 CurMousePos = ScreenPointToWorldPoint(Input.mousePosition, this.transform);    //鼠标射线与平面的交点
                Vector3 Widthvector = planeCornersPos[0] + Vector3.Project((CurMousePos - planeCornersPos[0]),
                                          (planeCornersPos[1] - planeCornersPos[0])); //的面长向量
                Vector3 heightvector = planeCornersPos[0] + Vector3.Project((CurMousePos - planeCornersPos[0]),
                                           (planeCornersPos[3] - planeCornersPos[0]));    //的面高向量
                // Example: a 10-unit edge with the point projected 2.5 units from corner 0 and a
                // Width of 1024 gives x = 2.5 * 1024 / 10 = 256.
                float WidthX = Vector3.Distance(Widthvector, planeCornersPos[0]) * Width /
                               Vector3.Distance(planeCornersPos[1], planeCornersPos[0]);   //映射到长 x/Width = 偏移量/面的长度
                float HeightY = Vector3.Distance(heightvector, planeCornersPos[0]) * Height /
                                Vector3.Distance(planeCornersPos[3], planeCornersPos[0]);      //映射到高 y/Height = 偏移量/面的高度

                return new Vector2(WidthX, HeightY);
            }

        }


        public static Vector3[] MeshLocalCorners(Mesh mesh)
        {
            Vector3[] axis = new Vector3[4];

            Vector3[] vertices = mesh.vertices;

            for (int v = 0; v < vertices.Length; v++)
            {
                // Vertex 0 fills slot 1, vertex 10 slot 0, vertex 110 slot 2 and the last vertex
                // slot 3. With exactly 111 vertices the last index is 110, so slot 3 stays zero;
                // with fewer, more slots stay zero.
                if (v == 0)
                    axis[1] = vertices[v];
                else if (v == 10)
                    axis[0] = vertices[v];
                else if (v == 110)
                    axis[2] = vertices[v];
                else if (v == vertices.Length - 1)
                    axis[3] = vertices[v];
            }
            return axis;
        }

        private Vector3[] MeshWorldCorners(Mesh mesh, Transform trans)
        {
            return LocalCornersToWorldCorners(MeshLocalCorners(mesh), trans);
        }

        private Vector3[] LocalCornersToWorldCorners(Vector3[] localCorners, Transform trans)
        {
            Vector3[] corners = new Vector3[4];

            for (int i = 0; i < localCorners.Length; i++)
            {
                corners[i] = trans.TransformPoint(localCorners[i]);
            }
            return corners;
        }



        private Vector3 ScreenPointToWorldPoint(Vector3 screenPos, Transform trans)
        {
            Vector3 vec3 = Vector3.zero;
            // Infinite plane through the object's position with its up axis as normal. A ray that
            // is parallel or points away returns Vector3.zero.
            Plane findPlane = new Plane(trans.up, trans.position);
            float dist = 0f;
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            if (findPlane.Raycast(ray, out dist))
            {
                vec3 = ray.GetPoint(dist);
            }
            return vec3;
        }

        private bool IsScreenPositionOnPlaneValid(Vector3 screenPos)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            // Only a collider on this exact transform counts. A collider on a child, or anything
            // beyond 1000 units, fails.
            return Physics.Raycast(ray, out hit, 1000) && hit.collider.transform == this.transform;
        }

        private Vector2 ScreenPositionToUV(Vector3 screenPos)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            // Returns the UV of the first collider hit within 1000 units, which need not be this
            // plane; a miss gives (0,0).
            if (Physics.Raycast(ray, out hit, 1000))
            {
                return new Vector2(hit.textureCoord.x, hit.textureCoord.y);
            }
            else return Vector2.zero;
        }
    }
}
