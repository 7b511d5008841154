namespace WelriRex.Models
{
    /// <summary>
    /// Stored file as returned by the API. StorageUrl is where it can be downloaded.
    /// </summary>
    public class Asset
    {
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string StorageUrl { get; set; }
    }
}
