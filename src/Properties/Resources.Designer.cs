namespace MeterView.Properties
{
    /// <summary>
    /// Strongly typed access to the bitmaps in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("MeterView.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap calendar
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("calendar"))); }
        }

        internal static global::System.Drawing.Bitmap IMAGE_FILE1
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("IMAGE_FILE1"))); }
        }
    }
}
