namespace progSuporteTorvaDex.Properties
{
    /// <summary>
    /// Imagens do programa (Properties/Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("progSuporteTorvaDex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap carregando => (global::System.Drawing.Bitmap)ResourceManager.GetObject("carregando");

        internal static global::System.Drawing.Bitmap Sis_Gestao_v6b => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Sis_Gestao_v6b");

        internal static global::System.Drawing.Bitmap ZenreRia_prog3 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("ZenreRia_prog3");
    }
}
