using System.Collections.Generic;

public enum ModuleType
{
    MOUSE
}

// Paid modules of the licence.
public class ModuleConfig
{
    private static ModuleConfig instance;
    public static ModuleConfig Instance
    {
        get
        {
            if (instance == null)
                instance = new ModuleConfig();
            return instance;
        }
    }

    private List<ModuleType> modules = new List<ModuleType>();

    // Modules come only with a licence; this device holds none, so none is granted.
    public void InitilizeModules()
    {
        modules.Clear();
    }

    public bool HasModule(ModuleType type)
    {
        return modules.Contains(type);
    }
}
