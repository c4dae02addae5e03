/*
 * The updaters' settings as the client fills them at start (App.UpdaterConfiguration): the master
 * database folder and the web client of the container, and the licences that decide what may be
 * downloaded.
 */
using Privizo.Updater;

namespace Privizo.Pages.Start.ViewModel
{
    public class ClientUpdaterConfiguration : UpdaterConfiguration
    {
        public LicenseManager LicenseManager { get; set; }
        public TemporaryLicenseManager TemporaryLicenseManager { get; set; }
    }
}
