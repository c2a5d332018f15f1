/*
 * Draws lines and circles on a GameObject through a LineRenderer it adds, with points in local
 * space. Every draw call appends points to one shared list and sends the whole list again.
 * Successive shapes therefore join into a single polyline until clear empties it. beginFill sets
 * the line width and colour.
 */
using UnityEngine;
using System.Collections.Generic;
namespace PelmeNo.display
{
    public  class Graphics
    {
        LineRenderer graphics;
        List<Vector3> positions;
      
        public Graphics(GameObject display) { 
            positions = new List<Vector3>();
            graphics = display.AddComponent<LineRenderer>();
            // Points are read in the GameObject's local space, so the drawing moves with the
            // object.
            graphics.useWorldSpace = false;
            graphics.SetVertexCount(0);
            graphics.hideFlags = HideFlags.HideInInspector;
        }

        int length { 
            get { 
                return positions.Count ; 
            } 

            
        }

        void add(Vector3 position )
        {
            positions.Add(position);
        }

        public void clear()
        {
            positions.Clear();
            graphics.SetVertexCount(0);
            graphics.SetPositions(positions.ToArray());
        }

        void fill()
        {
            // The vertex count is set first so that SetPositions has room for every point.
            graphics.SetVertexCount(  length );
            graphics.SetPositions(toVectors());
        }
        Vector3[] toVectors()
        {
            return positions.ToArray();
        }
        public void beginFill()
        {
           
            graphics.SetWidth( 0.05f, 0.05f );
            graphics.SetColors( Color.white , Color.white );
        }
        public void endFill()
        {
        }
        public void drawCircle( Vector3 normal,  Vector3 center, float radius ) 
        {
            Vector3 firstPoint = Vector3.zero;
            Vector3 lastPoint = Vector3.zero;
            // Rotating the XZ-plane circle so its up axis matches normal puts it in the plane
            // perpendicular to normal.
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, normal);
            // A 0.01 radian step gives about 629 points on the plane perpendicular to normal.
            for (float i = 0; i < 2*Mathf.PI; i += 0.01f)
            {
                float x = radius * Mathf.Cos(i);//Abstand vom Mittelpunkt: x-Richtung
                float z = radius * Mathf.Sin(i);//z-Richung

                lastPoint = center + rotation * new Vector3(x, 0, z);
                // True only on the first step, where the angle is exactly 0.
                if (i == 0) {
                    firstPoint = lastPoint;
                }
                add( lastPoint );
            }
            // Repeating the first point closes the loop.
            add( firstPoint );
             fill();
            return;
        }

        public void drawLine( Vector3 startPoint , Vector3 endPoint ) {
            // Appended after any earlier points, so this line joins the end of the previous shape.
            add( startPoint );
            add(endPoint);
            fill();
        }
    }

}
