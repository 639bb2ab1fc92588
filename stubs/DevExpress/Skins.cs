// Stand-in for DevExpress.Skins and DevExpress.LookAndFeel (not served by any registry): keeps the
// skin assemblies registered and the skin set; WinForms draws no skins.
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.Skins
{
    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();

        public List<Assembly> RegisteredAssemblies { get; } = new List<Assembly>();

        public static void EnableFormSkins()
        {
            // WinForms forms have no skins to enable.
        }

        public void RegisterAssembly(Assembly assembly)
        {
            RegisteredAssemblies.Add(assembly);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string SkinName { get; private set; } = string.Empty;

        public void SetSkinStyle(string skinName)
        {
            SkinName = skinName;
        }
    }
}
