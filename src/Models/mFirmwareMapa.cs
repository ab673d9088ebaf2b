namespace firmwareFlasher.Models
{
    /// <summary>
    /// Mapa do firmware (mapStru.json ou mapa.txt): nomes dos arquivos e tamanho e endereço do
    /// SPIFFS.
    /// </summary>
    public class mFirmwareMapa
    {
        public string firmware { get; set; } = string.Empty;
        public string BoopApp { get; set; } = string.Empty;
        public string Partition { get; set; } = string.Empty;
        public string Bootloader { get; set; } = string.Empty;
        public string spiffs { get; set; } = string.Empty;
        public string size { get; set; } = string.Empty;
        public string address { get; set; } = string.Empty;
    }
}
