using System.Collections.Generic;

// Shows a settings set: every item with its value, on the console.
public class GrSettingsPopup
{
    public void show(GrSettings settings)
    {
        List<GrSettingsItem> items = settings.getList();
        foreach (GrSettingsItem item in items)
        {
            GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Message, string.Format("{0} = {1}", item.id, item.value));
        }
    }
}
