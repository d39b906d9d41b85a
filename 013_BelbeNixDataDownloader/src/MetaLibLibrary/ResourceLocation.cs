namespace BelbeNix.Data.Downloader.MetaLibLibrary
{
    /// <summary>
    /// Where a file is downloaded from and the login that gets it.
    /// </summary>
    public class ResourceLocation
    {
        public string URL;
        public bool Authenticate;
        public string Login;
        public string Password;
    }

    /// <summary>
    /// What a protocol provider reports about a remote file.
    /// </summary>
    public class RemoteFileInfo
    {
    }
}
