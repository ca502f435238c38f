namespace progSuporteTorvaDex
{
    /// <summary>
    /// Textos do programa (Resource1.resx).
    /// </summary>
    internal class Resource1
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("progSuporteTorvaDex.Resource1", typeof(Resource1).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Texto de ajuda mostrado com -h.
        /// </summary>
        internal static string docHelp => ResourceManager.GetString("docHelp");
    }
}
