// Where the content updater downloads from: the "DownloadUrl" setting, empty when none is set.
public static class AWSServerConfig
{
    public static string DownloadUrl
    {
        get
        {
            GrSettings settings = (Main.instance != null) ? Main.instance.settings : null;
            GrSettingsString url = (settings != null) ? settings.getString("DownloadUrl") : null;
            return (url != null) ? url.value : string.Empty;
        }
    }
}
