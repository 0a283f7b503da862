/*
 * Places a particle GameObject in the particle camera's space so it follows the landscape's scroll
 * and zoom, and keeps a static list of every instance. Start finds the "landscape" Landscape and
 * the "ParticleCamera", caches the camera's orthographic height and the span from center 0 to
 * center 9 in particle units, registers the instance and hides the particle camera. Each Update
 * maps Area, LocationX and LocationY into local x and z. The static Dispose destroys every
 * registered GameObject and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.LandScape
{
    public class LandscapeParticle : MonoBehaviour
    {
        //とても簡易的なコンポーネント制コンテナ
        static List<LandscapeParticle> particles;

        public LandscapeType Type;
        public int Area;
        public float LocationX;
        public float LocationY;

        Vector3 loc = Vector3.zero;

        Landscape landscape;
        float distance;
        float Othrographic_Height;

        public static void Dispose()
        {
            if (particles == null)
                return;

            particles.ForEach(p => Destroy(p.gameObject));
            particles = null;
        }

        void Start()
        {
            landscape = GameObject.Find("landscape").GetComponent<Landscape>();

            var cam = GameObject.Find("ParticleCamera").GetComponent<Camera>();
            Othrographic_Height = cam.orthographicSize * 2;
            // Full scroll span in particle units, multiplied by -Location in Update.
            distance = LandScapeDefinition.CENTERS[9] - LandScapeDefinition.CENTERS[0];
            distance *= LocationToParticle;

            if (particles == null)
                particles = new List<LandscapeParticle>();
            particles.Add(this);

            Hidden = true;
        }

        void Update()
        {
            // Area is 1-based: Area 1 reads CENTERS[0] and gives an offset of 0.
            var II = LandScapeDefinition.CENTERS[Area - 1] - LandScapeDefinition.CENTERS[0];
            II *= LocationToParticle;

            float m = 9f / 16f;
            var Height = Othrographic_Height * m;
            var x = (Othrographic_Width * LocationX / Height);
            var y = (Othrographic_Width * LocationY / Height);

            // Same zoom scale as the layer container (0.4 per unit of zoom), so particles stay
            // aligned with the scaled layers.
            var w = 0.4f * landscape.Zoom + 1;
            loc.x = ((distance * -landscape.Location) + II + x) * w;
            // Hell mirrors z, matching its layers placed on the opposite side.
            loc.z = y * (Type != LandscapeType.HEAVEN ? -1 : 1) * w;
            loc.y = -1;
            transform.localPosition = loc;
        }

        float LocationToParticle
        {
            get { return Othrographic_Width / LandScapeDefinition.SCREEN_LOCATION; }
        }

        float Othrographic_Width
        {
            // Aspect ratio times height; for example, 1920×1080 with height 10 gives about 17.78.
            get { return Screen.width * Othrographic_Height / Screen.height; }
        }

        /// <summary>
        /// Static and looked up on every access; Start sets it so the particle camera is off until
        /// shown.
        /// </summary>
        public static bool Hidden
        {
            get
            {
                var particle = GameObject.Find("ParticleCamera").GetComponent<Camera>();
                return !particle.enabled;
            }
            set
            {
                var particle = GameObject.Find("ParticleCamera").GetComponent<Camera>();
                particle.enabled = !value;
            }
        }
    }
}
