/*
 * Drives a mask quad whose shader receives the corners of one or two rounded rectangles, built
 * from board cells, objects or screen rectangles. CreateMask must run first: it places one shared
 * mask object in front of a camera and caches its material, which SetAlpha and SetMask then write
 * to. The SetMaskBy methods turn their inputs into corner data grouped in a VerticalObject, and
 * SetMask picks the shader for one or two rectangles and pushes the corners as shader properties.
 * RemoveMask destroys the object, so the next CreateMask builds a fresh one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Battles.Views;
using UnityEngine.Rendering;

namespace BraleZo.ReversiD.Tutorial.Views
{
    public class RectMaskView
    {
        private const float CAMERA_OVER_DISTANCE = 0.4f;
        private const float MAX_MASK_ALPHA = 0.6f;
        private static Material mat;
        private static GameObject obj;

        private static Camera camera;

        public RectMaskView()
        {

        }

        public static void CreateMask(UnityEngine.Camera cam = null, int layer = 11, float r = 0.02f)
        {
            // This camera is used only to place the mask; corner projection later uses
            // Camera.main.
            camera = cam != null ? cam : GameObject.Find("OtherCam/Main3DBackCamera").GetComponent<UnityEngine.Camera>();

            // Only the first call after creation or after RemoveMask instantiates the prefab;
            // later calls just update round. Destroyed objects compare equal to null in Unity,
            // which lets this check pass again after RemoveMask.
            if (obj == null)
            {
                obj = UnityEngine.Object.Instantiate(Resources.Load("GameBoardPrefabs/MaskObj")) as GameObject;
                // Puts the quad 0.4 units along the camera's forward axis so it sits just in front
                // of the camera.
                obj.transform.position = camera.transform.forward * CAMERA_OVER_DISTANCE + camera.transform.position;
                obj.transform.rotation = Quaternion.LookRotation(camera.transform.position);
                UnityUtils.SetLayer(obj, layer);
                mat = obj.GetComponent<Renderer>().material;
            }
            round = r;
        }

        public static void SetAlpha(float a)
        {
            if (mat == null) return;
            // Caps opacity at 0.6, so SetAlpha(1) writes 0.6; the method does nothing before
            // CreateMask.
            a = Mathf.Clamp(a, 0, MAX_MASK_ALPHA);
            mat.SetFloat("_Alpha", a);
        }

        private static float size = 0.1f;
        private static float round = 0.02f;

        public static void SetMaskByCellViews(GameBoardCellView cell1, GameBoardCellView cell2, GameBoardCellView cell3 = null, GameBoardCellView cell4 = null)
        {
            // Each cell position is raised 1.6 units on y before it is projected.
            var center = new Vector3(0, 1.6f);
            var cell1Pos = cell1.gameObject.transform.position + center;
            var cell2Pos = cell2.gameObject.transform.position + center;
            var cell3Pos = cell3 != null ? cell3.gameObject.transform.position + center : (Vector3?)null;
            var cell4Pos = cell4 != null ? cell4.gameObject.transform.position + center : (Vector3?)null;

            CalcRectVertices(cell1Pos, cell2Pos, cell3Pos, cell4Pos);
        }

        public static void SetMaskByObjects(GameObject obj_base, GameObject obj1, GameObject obj2 = null, GameObject obj3 = null)
        {
            var cell1Pos = obj_base.transform.position;
            var cell2Pos = obj1.transform.position;
            var cell3Pos = obj2 != null ? obj2.transform.position : (Vector3?)null;
            var cell4Pos = obj3 != null ? obj3.transform.position : (Vector3?)null;

            CalcRectVertices(cell1Pos, cell2Pos, cell3Pos, cell4Pos);
        }

        public static void SetMaskByRect(Rect rect, Rect? rect2 = null)
        {
            var vo = new RectToVertices(rect, rect2, round).GetVO();
            SetMask(vo);
        }

        private static void CalcRectVertices(Vector3 obj_base, Vector3 obj1, Vector3? obj2 = null, Vector3? obj3 = null)
        {
            var screenPos1 = Camera.main.WorldToScreenPoint(obj_base);
            var screenPos2 = Camera.main.WorldToScreenPoint(obj1);

            var viewPos1 = Camera.main.WorldToViewportPoint(obj_base);
            var viewPos2 = Camera.main.WorldToViewportPoint(obj1);

            // Screen-space angle from the base point to the other point, offset so a point
            // straight to the right gives 0. For example, dx 10 and dy 0 give atan2 90 minus 90 =
            // 0, and a point straight above gives -90.
            var angle1 = Mathf.Atan2((screenPos2.x - screenPos1.x), (screenPos2.y - screenPos1.y)) * Mathf.Rad2Deg - 90;
            var angleAxis1 = Quaternion.AngleAxis(angle1, Vector3.back);

            // The WorldPositionToVertices overload is chosen by how many optional points are set;
            // obj3 is read only when obj2 is also set.
            if (obj2 != null)
            {
                var screenPos3 = Camera.main.WorldToScreenPoint(obj2.Value);
                var viewPos3 = Camera.main.WorldToViewportPoint(obj2.Value);

                var angle2 = Mathf.Atan2((screenPos3.x - screenPos1.x), (screenPos3.y - screenPos1.y)) * Mathf.Rad2Deg - 90;
                var angleAxis2 = Quaternion.AngleAxis(angle2, Vector3.back);

                if (obj3 != null)
                {
                    var screenPos4 = Camera.main.WorldToScreenPoint(obj3.Value);
                    var viewPos4 = Camera.main.WorldToViewportPoint(obj3.Value);

                    var angle3 = Mathf.Atan2((screenPos4.x - screenPos1.x), (screenPos4.y - screenPos1.y)) * Mathf.Rad2Deg - 90;
                    var angleAxis3 = Quaternion.AngleAxis(angle3, Vector3.back);

                    var vo = new WorldPositionToVertices(viewPos1, viewPos2, viewPos3, viewPos4, size, round, angleAxis1, angleAxis2, angleAxis3).GetVO();
                    SetMask(vo);
                    return;
                }

                var vo2 = new WorldPositionToVertices(viewPos1, viewPos2, viewPos3, size, round, angleAxis1, angleAxis2).GetVO();
                SetMask(vo2);
                return;
            }

            var vo3 = new WorldPositionToVertices(viewPos1, viewPos2, size, round, angleAxis1).GetVO();
            SetMask(vo3);
            return;
        }

        private static void SetMask(VerticalObject vo)
        {
            // One rectangle uses RectMask and two use RectMaskX2; any other count keeps the
            // current shader. This needs CreateMask to have run, since obj and mat are used
            // directly.
            if (vo.Dic.Count == 1)
                obj.GetComponent<Renderer>().material.shader = Resources.Load<Shader>("Shaders/RectMask");
            else if (vo.Dic.Count == 2)
                obj.GetComponent<Renderer>().material.shader = Resources.Load<Shader>("Shaders/RectMaskX2");
            // Only the four Vert corners are written here; the Round values held by Verticle are
            // not sent.
            foreach (var dic in vo.Dic)
            {
                mat.SetVector(PropertyName(dic.Key, dic.Value.VertTL.PropertyName), dic.Value.VertTL.Value);
                mat.SetVector(PropertyName(dic.Key, dic.Value.VertTR.PropertyName), dic.Value.VertTR.Value);
                mat.SetVector(PropertyName(dic.Key, dic.Value.VertBL.PropertyName), dic.Value.VertBL.Value);
                mat.SetVector(PropertyName(dic.Key, dic.Value.VertBR.PropertyName), dic.Value.VertBR.Value);
            }
        }

        private static string PropertyName(int index, string name)
        {
            // The first rectangle uses bare names and later ones get their index appended, so
            // index 2 gives "_VertTL2".
            if (index == 1)
                return name;

            return string.Format("{0}{1}", name, index);
        }

        public static void RemoveMask()
        {
            if (obj != null)
            {
                // Clears the cached state before DestroyImmediate, so SetAlpha does nothing until
                // CreateMask runs again.
                camera = null;
                mat = null;
                UnityEngine.Object.DestroyImmediate(obj);
            }
        }
    }

    /// <summary>
    /// Pairs a shader property name with the vector that SetMask writes to it.
    /// </summary>
    struct ShaderProperty
    {
        public ShaderProperty(string propertyName, Vector3 value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }
        public Vector3 Value { get; private set; }
    }

    struct VerticalObject
    {
        /// <summary>
        /// Keys start at 1 because of the pre-increment in Add, which matches PropertyName's rule
        /// that index 1 has no suffix. As this is a struct, copies share Dic but not Index, so
        /// adding through two copies repeats keys and Dictionary.Add throws.
        /// </summary>
        public Dictionary<int, IVerticle> Dic;

        private int Index;

        public VerticalObject(float round)
        {
            Round = round;
            Dic = new Dictionary<int, IVerticle>();
            Index = 0;
        }

        public float Round { get; private set; }

        public void Add(Verticle verticle)
        {
            Dic.Add(++Index, verticle);
        }
    }

    /// <summary>
    /// Holds the four corner vectors and four rounding vectors of one rectangle, under the shader
    /// property names that SetMask and PropertyName build on.
    /// </summary>
    class Verticle : IVerticle
    {
        public ShaderProperty VertTL { get; private set; }
        public ShaderProperty VertTR { get; private set; }
        public ShaderProperty VertBL { get; private set; }
        public ShaderProperty VertBR { get; private set; }

        public ShaderProperty RoundTL { get; private set; }
        public ShaderProperty RoundTR { get; private set; }
        public ShaderProperty RoundBL { get; private set; }
        public ShaderProperty RoundBR { get; private set; }

        public Verticle(Vector3 tl, Vector3 tr, Vector3 bl, Vector3 br, Vector3 rtl, Vector3 rtr, Vector3 rbl, Vector3 rbr)
        {
            VertTL = new ShaderProperty("_VertTL", tl);
            VertTR = new ShaderProperty("_VertTR", tr);
            VertBL = new ShaderProperty("_VertBL", bl);
            VertBR = new ShaderProperty("_VertBR", br);

            RoundTL = new ShaderProperty("_RoundTL", rtl);
            RoundTR = new ShaderProperty("_RoundTR", rtr);
            RoundBL = new ShaderProperty("_RoundBL", rbl);
            RoundBR = new ShaderProperty("_RoundBR", rbr);
        }
    }
}
