using System.Collections.Generic;

// Shows a settings set: every item with its value, on the console.
public class GrSettingsPopup
{
    public void show(GrSettings settings)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        foreach (GrSettingsItem item in settings.getList())
        {
            console.addMessage(GrConsole.eType.Message, string.Format("{0} = {1}\n", item.id, item.value));
        }
    }
}
