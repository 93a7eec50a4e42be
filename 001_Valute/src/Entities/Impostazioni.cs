/*
 * Holds application-wide settings as static members, so every page reads and writes the same
 * values for the app's lifetime: run count, device and push identifiers, notification and news
 * preferences, user name and avatar, ad-free flag and background options. Nothing here loads or
 * saves them; they start at type defaults apart from the opacity below.
 */
using Xamarin.Forms;

namespace Valute.Entities
{
    public static class Impostazioni
    {
        static double _sfondoOpacita = 0.75;
        /// <summary>
        /// ScritteBianche and SfondoImmagineString are plain public fields, initialized to false
        /// and null.
        /// </summary>
        public static bool ScritteBianche = false;

        //Num Utilizzi
        public static int NumEsecuzioni { get; set; }

        public static string DeviceId { get; set; }
        public static string OneSignalId { get; set; }

        public static int RefreshTime { get; set; }

        public static bool PushNotification { get; set; }
        public static bool SoloEventiPrincipali { get; set; }
        public static bool VisualizzaNotizieAvvio { get; set; }
        public static bool NotificaNuoveNotizie { get; set; }
        public static bool NoNotificheNotizieDiNotte { get; set; }
        public static string UserName { get; set; }
        public static bool LiveTile { get; set; }
        public static bool RisposteAiCommenti { get; set; }

        public static string InstallationId { get; set; }
        public static string UserNameDeviceX  { get; set; }

        public static string OneSignalPlayerId { get; set; }

        public static ImageSource Avatar { get; set; }

        public static string AvatarLink { get; set; }
        public static bool AdFreeVersion { get; set; }
        public static bool ShowLiveSound { get; set; }

        public static int TipoBackground { get; set; }
        public static bool SfondoPersonalizzato { get; set; }

        public static string SfondoImmagineString = null;

        /// <summary>
        /// Backed by _sfondoOpacita, which starts at 0.75 rather than 0 like the other numeric
        /// settings.
        /// </summary>
        public static double SfondoOpacita
        {
            get { return _sfondoOpacita; }
            set { _sfondoOpacita = value; }
        }
        public static int TemaSfondo { get; set; }
    }
}
