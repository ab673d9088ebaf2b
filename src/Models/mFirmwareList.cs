namespace firmwareFlasher.Models
{
    /// <summary>
    /// Resposta de firmware-flasher/firmware-versions.
    /// </summary>
    public class mFirmwareList
    {
        public bool Ok { get; set; }
        public List<mFirmware> Results { get; set; } = [];
    }
}
