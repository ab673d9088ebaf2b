namespace firmwareFlasher.Models
{
    public class mFirmware
    {
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Nome do arquivo, acrescentado a frmMain.urlDownload para baixá-lo.
        /// </summary>
        public string FileName { get; set; } = string.Empty;
    }
}
