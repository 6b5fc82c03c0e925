/*
 * Wizard tab where the user picks the target database. The Next button is hidden. Each choice in
 * the view instead runs SetDatabaseTypeCommand, which stores the database type in the shared
 * configuration and then runs the base view model's next-tab command, so one click both selects
 * and advances.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Provisioning;
using Alrora.Share;
using InstallWizardControl.Tabs;

namespace InstallWizardControl.ViewModels {
    public class DatabaseTypeVM : TabVmBase {
        DatabaseTypeUI m_DatabaseType;

        RelayCommand m_SetDatabaseTypeCommand;

        public DatabaseTypeVM (TabVmBase prevTab) : base (prevTab) { }


        public override bool CanMoveNext {
            get { return true; }
        }

        public override bool CanMovePrev {
            get { return true; }
        }

        public override string Title {
            get { return "Select Target Database"; }
        }

        public override Task<TabVmBase> GetNextTab () {
            return Task.Run<TabVmBase> (() => {
                switch (Configuration.TargetDatabaseType) {
                case AlroraDatabaseType.LocalDB:
                    return (TabVmBase)null;

                case AlroraDatabaseType.ExistingSqlServer:
                    return null;

                default:
                    return null;
                }
            });
        }

        public override UserControl TabUI {
            get { return m_DatabaseType ?? (m_DatabaseType = new DatabaseTypeUI (this)); }
        }

        /// <summary>
        /// Hidden because advancing happens through SetDatabaseTypeCommand rather than a separate
        /// Next click.
        /// </summary>
        public override Visibility NextButtonVisibility {
            get { return Visibility.Hidden; }
        }

        public ICommand SetDatabaseTypeCommand {
            get {
                // Created on first access and then reused. Its can-execute check always returns
                // true, so the choices are never disabled.
                return m_SetDatabaseTypeCommand ?? (m_SetDatabaseTypeCommand = new RelayCommand (delegate(Object p) { SetDatabaseType (p); }, delegate { return true; }));
            }
        }

        void SetDatabaseType (object parameter) {
            // The parameter must be non-null, since ToString is called on it. An unrecognized
            // string leaves TargetDatabaseType unchanged, but the wizard still advances below.
            switch (parameter.ToString ()) {
            case "LocalDB":
                Configuration.TargetDatabaseType = AlroraDatabaseType.LocalDB;
                break;

            // "Express" and "Existing" both map to ExistingSqlServer, so the stored configuration
            // does not tell them apart.
            case "Express":
                Configuration.TargetDatabaseType = AlroraDatabaseType.ExistingSqlServer;
                break;

            case "Existing":
                Configuration.TargetDatabaseType = AlroraDatabaseType.ExistingSqlServer;
                break;
            }
          
            // Runs after every choice, including unrecognized ones, so the wizard moves on without
            // a separate Next click.
            BaseVm.NextTabCommand.Execute (null);
        }
    }
}
