/*
 * Edits a server's list of NuGet repositories with commit-or-rollback behaviour. The constructor
 * takes a snapshot of the repositories, calls BeginEdit on each one, and selects a default
 * repository. It also stores each typed password in encrypted form on the selected repository.
 * When the window closes, OK ends the edits and saves the list, and it deletes the repositories
 * that were removed. Any other close puts back removed repositories, drops added ones and cancels
 * the edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Alrora.Core;
using Alrora.Share.Entity;

namespace Alrora.Client
{
    /// <summary>
    /// Interaction logic for NugetRepoDialog.xaml
    /// </summary>
    public partial class NugetRepoDialog : Window
    {
        /// <summary>
        /// This snapshot is taken when the dialog opens. Closing compares the current list against
        /// it to find repositories that were added or removed.
        /// </summary>
        readonly List<NugetRepository> m_OriginalNugetPackages = new List<NugetRepository>();
        SymmetricEncryptionProvider m_EncryptionProvider;

        public SymmetricEncryptionProvider EncryptionProvider
        {
            // The provider is created on first use and then reused.
            get { return m_EncryptionProvider ?? (m_EncryptionProvider = new SymmetricEncryptionProvider()); }
        }

        public NugetRepoDialog()
        {
            InitializeComponent();
        }

        public NugetRepoDialog(ServerVm serverVm)
            : this()
        {
            DataContext = serverVm;
            m_OriginalNugetPackages.AddRange(serverVm.NugetRepos);
            serverVm.NugetRepos.ForEach(n => n.BeginEdit());
            if (serverVm.SelectedNugetRepository == null)
            {
                // Picks the first repository that is not local. The selection stays null if the
                // list is empty or every repository is local.
                serverVm.SelectedNugetRepository = serverVm.NugetRepos.FirstOrDefault(n => !n.IsLocal);
            }
            
            RepoPassword.PasswordBox.PasswordChanged += (o, e) =>
            {
                if (serverVm.SelectedNugetRepository == null) return;
                // The model only ever receives the encrypted form of the SecureString.
                serverVm.SelectedNugetRepository.Password = EncryptionProvider.EncryptSecureString(RepoPassword.PasswordBox.SecurePassword);
            };

            // The handler is async, so the window finishes closing once the first await is
            // reached, and the saves complete afterwards.
            Closing += async (o, e) =>
              {
                  // user sees the dialog and hits OK
                  if (DialogResult == true)
                  {
                      serverVm.NugetRepos.ForEach(n =>
                      {
                          n.EndEdit();
                          serverVm.NugetReposView.EditItem(n);
                      });
                      serverVm.NugetReposView.CommitEdit();

                      // save it to the selected server then close the dialog
                      await Task.WhenAll(
                          serverVm.SaveNugetReposAsync(),
                          serverVm.DeleteNugetReposAsync(m_OriginalNugetPackages.Except(serverVm.NugetRepos).ToList()));
                  }
                  // user hits cancel
                  else
                  {
                      // Rollback example: if the originals were {A,B} and the list is now {B,C}, A
                      // is added back, C is removed, and CancelEdit then restores the fields of A
                      // and B.
                      serverVm.NugetRepos.AddRange(m_OriginalNugetPackages.Except(serverVm.NugetRepos));
                      serverVm.NugetRepos.Remove(serverVm.NugetRepos.Except(m_OriginalNugetPackages).ToList());
                      serverVm.NugetRepos.ForEach(n => n.CancelEdit());
                  }
              };
        }


        void Save_Click(object sender, RoutedEventArgs e)
        {
            // The Closing handler checks for a DialogResult of true before saving. Cancel_Click
            // leaves it unset, so the rollback runs instead.
            DialogResult = true;
            Close();
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
