// Replacement for the missing part of CI.QuickSave (see README): settings of a reader or writer.
namespace CI.QuickSave
{
    public class QuickSaveSettings
    {
        /// <summary>
        /// With Aes the saved text is encrypted with a key made from Password.
        /// </summary>
        public SecurityMode SecurityMode { get; set; }
        public string Password { get; set; }
        public CompressionMode CompressionMode { get; set; }
    }

    public enum SecurityMode
    {
        None,
        Aes
    }

    public enum CompressionMode
    {
        None,
        Gzip
    }
}
