namespace DravoVo.Data.Models
{
    /// <summary>
    /// A release record of the app on the Norvenor platform; a locked version must be updated.
    /// </summary>
    public class PlatformAppVersion
    {
        public bool Locked { get; set; }
    }
}
