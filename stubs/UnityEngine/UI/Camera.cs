// Part of the engine stand-in: Camera (values only; Render draws nothing; screen/world maps for a camera looking along +z).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private Color m_BackGroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClip = 0.3f;
        [SerializeField] private float m_FarClip = 1000f;
        [SerializeField] private float m_Depth;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private float m_Aspect;

        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                    if (cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera")
                        return cam;
                return null;
            }
        }

        public Color backgroundColor { get { return m_BackGroundColor; } set { m_BackGroundColor = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClip; } set { m_NearClip = value; } }
        public float farClipPlane { get { return m_FarClip; } set { m_FarClip = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        /// <summary>
        /// This stub has no viewport rect, so pixelWidth and pixelHeight always cover the whole
        /// target texture or screen. Unity scales them by the camera's rect.
        /// </summary>
        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); } set { m_Aspect = value; } }

        public void ResetAspect() { m_Aspect = 0f; }
        /// <summary>
        /// Render draws nothing in this stub. Unity renders the camera's view into its target
        /// texture or onto the screen.
        /// </summary>
        public void Render() { }

        // World units per screen pixel at a distance along the view.
        private float UnitsPerPixel(float distance)
        {
            float halfHeight = m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return pixelHeight > 0 ? 2f * halfHeight / pixelHeight : 0f;
        }

        /// <summary>
        /// Both this map and WorldToScreenPoint ignore the camera's rotation and treat it as
        /// looking along +z. Unity goes through the full view and projection matrices.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel(position.z);
            return new Vector3(p.x + (position.x - pixelWidth * 0.5f) * k, p.y + (position.y - pixelHeight * 0.5f) * k, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float distance = position.z - p.z;
            float k = UnitsPerPixel(distance);
            if (k == 0f)
                return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, distance);
            return new Vector3((position.x - p.x) / k + pixelWidth * 0.5f, (position.y - p.y) / k + pixelHeight * 0.5f, distance);
        }
    }
}
