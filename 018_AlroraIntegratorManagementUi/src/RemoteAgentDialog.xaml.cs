/*
 * Edits one remote agent entity in place from a window bound to itself, covering its note,
 * contacts, target hub and site name. Opening marks the entity as under edit, and Closed clears
 * that flag. Each SiteName change reruns a duplicate check against MainWindowVm.RemoteAgents, and
 * SaveCommand stays disabled while a duplicate exists or the name is blank. Notes load
 * asynchronously and feed Note, which writes back into the entity's first note.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Integrator.Entity;

namespace Alrora.Integrator.ManagementUi
{
	public partial class RemoteAgentDialog
	{
		public RemoteAgentDialog()
		{
			InitializeComponent();
		}

		public RemoteAgentDialog(MainWindowVm mainWindowVm, RemoteAgentVm remoteAgent, bool isNew = false) : this()
		{
			m_MainWindowVm = mainWindowVm;
			m_RemoteAgent = remoteAgent;
            m_IsNew = isNew;

			m_RemoteAgent.RemoteAgent.IsEditorOpen = true;
			// A null Keywords is replaced with an empty string, so anything bound to it starts
			// from text rather than null.
			m_RemoteAgent.RemoteAgent.Keywords = m_RemoteAgent.RemoteAgent.Keywords ?? string.Empty;
			
			Closed += (o, e) => { m_RemoteAgent.RemoteAgent.IsEditorOpen = false; };
			m_RemoteAgent.RemoteAgent.PropertyChanged += (o,e) => { if (e.PropertyName == nameof(Entity.RemoteAgent.SiteName)) { CheckForDupSiteNames(); } };
			DataContext = this;

			// load the notes
			mainWindowVm.LoadRemoteAgentDetails(remoteAgent).ContinueWith(r =>
			{
				// The continuation returns early if the entity is gone and seeds Note from the
				// first note only; assigning Note also restamps that note's modified user and
				// time.
				if (remoteAgent.RemoteAgent == null)
					return;

				var firstNote = remoteAgent.RemoteAgent.Notes.FirstOrDefault();
				if (firstNote == null)
					return;

				Note = firstNote.Text;
			});
		}

		public Entity.RemoteAgent RemoteAgent { get { return m_RemoteAgent.RemoteAgent; } }


		public ICommand SetTargetHubCommand
		{
			get
			{
				// A parameter that is not a Hub becomes null and SetTargetHub ignores it; only
				// HubKey is copied onto the agent.
				return m_SetTargetHubCommand ?? (m_SetTargetHubCommand = new RelayCommand(p => SetTargetHub(p as Hub), p => true));
			}
		}

		void SetTargetHub(Hub targetHub)
		{
			if (targetHub == null)
				return;

			RemoteAgent.HubKey = targetHub.HubKey;
		}


		public bool IsDuplicateAgentName
		{
			get { return m_IsDuplicateAgentName; }
			set
			{
				if (m_IsDuplicateAgentName != value)
				{
					m_IsDuplicateAgentName = value;
					RaisePropertyChanged(nameof(IsDuplicateAgentName));
				}
			}
		}

		/// <summary>
		/// Counts undeleted agents whose SiteName matches, ignoring case, and flags a duplicate
		/// when the count exceeds the allowance for the agent itself.
		/// </summary>
		private void CheckForDupSiteNames()
		{
			// Example: editing an existing agent named North while one other live agent is named
			// north gives a count of 2, above the allowance of 1, so it is flagged; for a new
			// agent a single match already exceeds 0.
			try
			{
				//when loading an new existing agent, the site name should never show as a dup,
				//then when we actually check for dups, the current agent should result in 1
				//when isNew then the current agent will be 0
				var numOfSame = m_IsNew ? 0 : 1;

				// make sure this site name isn't going to be a dup
				IsDuplicateAgentName = m_MainWindowVm.RemoteAgents.Count(r => (!r.RemoteAgent.IsDeleted && string.Compare(r.RemoteAgent.SiteName, m_RemoteAgent.RemoteAgent.SiteName, StringComparison.InvariantCultureIgnoreCase) == 0)) > numOfSame;
			}
			catch
			{
				// silently fail
			}
		}

		public string Note
		{
			get { return m_Note; }
			set
			{
				if (m_Note != value)
				{
					m_Note = value;
					RaisePropertyChanged(nameof(Note));
					var note = m_RemoteAgent.RemoteAgent.Notes.FirstOrDefault();

					var utcNow = DateTime.UtcNow;
					// Creation and modification stamps use the Windows account running this UI,
					// not the hub connection's user.
					var user = $@"{Environment.UserDomainName}\{Environment.UserName}";

					if (note == null)
					{
						// With no existing note, blank text creates nothing, though m_Note has
						// already taken the new value.
						if (string.IsNullOrWhiteSpace(value))
							return;

						note = m_RemoteAgent.RemoteAgent.Notes.AddWithReturn(new Entity.Note
						{
							RemoteAgentKey = m_RemoteAgent.RemoteAgent.RemoteAgentKey,
							CreatedDateTime = utcNow,
							NoteKey = Guid.NewGuid(),
							RemoteAgent = m_RemoteAgent.RemoteAgent,
							CreatedBy = user
						});
					}

					note.ModifiedBy = user;
					note.ModifiedDateTime = utcNow;
					note.Text = value;
				}
			}
		}



		public ICommand AddContactCommand
		{
			get
			{
				return m_AddContactCommand ?? (m_AddContactCommand = new RelayCommand(p => AddContact(), p => true));
			}
		}

		private void AddContact()
		{
			try
			{
				// The contact is keyed to this agent before the dialog opens; it joins Contacts
				// only if the dialog returns true.
				var newContact = new Contact {ContactKey = Guid.NewGuid(), CreatedDateTime = DateTime.UtcNow, RemoteAgentKey = m_RemoteAgent.RemoteAgent.RemoteAgentKey};

				var dlg = new ContactDialog(newContact) {Owner = this};
				if (dlg.ShowDialog() ?? false)
				{
					//set all the others to false, property setter does this so call it in case of a currently empty contact list
					if (newContact.IsPrimaryContact)
						m_RemoteAgent.RemoteAgent.Contacts.ForEach(c => { c.IsPrimaryContact = false; });

					m_RemoteAgent.RemoteAgent.Contacts.Add(newContact);
				}
			}
			catch (Exception ex)
			{				
				DisplayErrorDialog(ex);
			}
		}


		public ICommand EditContactCommand
		{
			get
			{
				return m_EditContactCommand ?? (m_EditContactCommand = new RelayCommand(p => EditContact(p as Contact), p => true));
			}
		}

		private void EditContact(Contact contact)
		{
			if (contact == null)
				return;

			// Changes are made on the live contact; EndEdit runs on OK, and CancelEdit runs on any
			// other result, including null.
			contact.BeginEdit();
			var dlg = new ContactDialog(contact) {Owner = this};
			if (dlg.ShowDialog() ?? false)
			{
				contact.EndEdit();
			}
			else
			{
				contact.CancelEdit();
			}
		}

		public ICommand DeleteContactCommand
		{
			get
			{
				return m_DeleteContactCommand ?? (m_DeleteContactCommand = new RelayCommand(p => DeleteContact(p as Contact), p => true));
			}
		}

		private void DeleteContact(Contact contact)
		{
			if (contact == null)
				return;

			// Removal needs an explicit Yes; a null response counts as No.
			var response = MessageDialog.ShowFormat("Delete Contact?", false, MessageDialogStyle.YesNo, "Delete contact information for '{0} {1}'?", contact.FirstName, contact.LastName);

			if (response ?? false)
				m_RemoteAgent.RemoteAgent.Contacts.Remove(contact);
		}




		public MainWindowVm MainWindowVm { get { return m_MainWindowVm; } }


		public ICommand SaveCommand
		{
			get
			{
				// Setting DialogResult closes the window and makes ShowDialog return that value to
				// the caller.
				return m_SaveCommand ?? (m_SaveCommand = new RelayCommand(p => { DialogResult = true; },
				                                                          p => !IsDuplicateAgentName && !string.IsNullOrWhiteSpace(m_RemoteAgent.RemoteAgent.SiteName)));
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return m_CancelCommand ?? (m_CancelCommand = new RelayCommand(p => { DialogResult = false; }, p => true));
			}
		}



		private readonly RemoteAgentVm m_RemoteAgent;
		private readonly MainWindowVm m_MainWindowVm;
        private readonly bool m_IsNew;
		private RelayCommand m_SetTargetHubCommand;
		private bool m_IsDuplicateAgentName;
		private string m_Note;
		private RelayCommand m_AddContactCommand;
		private RelayCommand m_EditContactCommand;
		private RelayCommand m_DeleteContactCommand;
		private RelayCommand m_SaveCommand;
		private RelayCommand m_CancelCommand;
	}
}
