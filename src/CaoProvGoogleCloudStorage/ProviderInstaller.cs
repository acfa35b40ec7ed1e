/*
 * Registers CaoManagedProvController through the provider base when an installation commits, and
 * unregisters it on rollback or uninstall; RunInstaller(true) lets installer tools such as
 * InstallUtil discover this class.
 */
using System.Collections.Generic;


using ORiN2.ManagedCaoProvBase;

namespace GoogleCloudStorage
{
    [System.ComponentModel.RunInstaller(true)]
    public class ProviderInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Commit runs only after every Install step has succeeded, so registration never precedes
        /// a completed install.
        /// </summary>
        public override void Commit(System.Collections.IDictionary stateSaver)
        {
            CaoManagedProvController.RegisterFunction(typeof(CaoManagedProvController));
        }

        public override void Rollback(System.Collections.IDictionary savedState)
        {
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            CaoManagedProvController.UnregisterFunction(typeof(CaoManagedProvController));
        }

    }
}
