namespace IXRAREX.Properties
{
    /// <summary>
    /// Texty aplikace z FOHB_Resources.resx (verze aplikace).
    /// </summary>
    public class FOHB_Resources
    {
        static System.Resources.ResourceManager resourceMan;

        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("IXRAREX.Properties.FOHB_Resources", typeof(FOHB_Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Text verze aplikace.
        /// </summary>
        public static string App_Version
        {
            get { return ResourceManager.GetString("App_Version", Culture); }
        }
    }
}
