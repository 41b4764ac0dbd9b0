namespace DiagHead.Properties
{
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("DiagHead.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap LedOn
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("LedOn"); }
        }

        internal static System.Drawing.Bitmap LedOff
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("LedOff"); }
        }
    }
}
