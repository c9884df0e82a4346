/*
 * Shows a list of sync conflicts that the presenter supplies and lets the user choose one of three
 * ways to resolve them. Continue either calls the presenter's FTM or Ancestry resolver and closes,
 * or hides the dialog while the presenter runs a manual dialog. Afterwards a caller passes its own
 * change projects to AmtProject and FtmProject, which merge the presenter's resolved projects into
 * them. Presenter must be assigned before Conflicts is used or the form loads, because both read
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.ObjectBuilder;
using FTM.Sync.Data;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.SyncUI
{
	/// <summary>
	/// Contains list of conflicts and provides the interface for
	/// the user to make commands to resolve the conflicts. 
	/// </summary>
	public partial class AutoResolveConflictsDialog : Form, IAutoResolveConflictsDialog
	{
		private AutoResolveConflictsDialogPresenter _presenter;

		public AutoResolveConflictsDialog()
		{
			InitializeComponent();
			pictureBox1.Image = (Image)GlobalResources.sync_conflict;
			helpProvider.HelpNamespace = Utils.GetHelpFilePath();

		}

		// Properties
		/// <summary>
		/// Gets or sets the presenter object owner by this UI object.
		/// </summary>
		[CreateNew]
		public AutoResolveConflictsDialogPresenter Presenter
		{
			get { return _presenter; }
			// Setting the presenter also points its View back at this form, so a null value throws
			// here.
			set
			{
				_presenter = value;
				_presenter.View = this;
			}
		}

		/// <summary>
		/// The collection is kept on the presenter rather than the form.
		/// </summary>
		public ConflictCollection Conflicts
		{
			get { return this.Presenter.Conflicts; }
			set { this.Presenter.Conflicts = value; }
		}

		/// <summary>
		/// The project passed in is changed in place and the same instance is returned. FtmProject
		/// works the same way with the presenter's FTM project.
		/// </summary>
		public Project AmtProject(Project amtChanges)
		{
			return GetResolvedProject( amtChanges, Presenter.AmtProject);
		}

		public Project FtmProject(Project ftmChanges)
		{
			return GetResolvedProject(ftmChanges, Presenter.FtmProject);
		}

		/// <summary>
		/// Entries in the resolved project that have no match in the original are never added. Only
		/// entries that match are replaced or updated, and original entries that have no resolved
		/// counterpart are left untouched.
		/// </summary>
		private static Project GetResolvedProject( Project originalProject, Project resolvedProject)
		{
			foreach ( Person resolvedPerson in resolvedProject.People )
			{
				string resPersId = resolvedPerson.Id;

				Person originalPerson = originalProject.People.Find(
					delegate( Person p){ return p.Id == resPersId;} );

				if ( originalPerson != null )
				{
					// The person is removed first and appended again after its members are
					// updated, so each matched person ends up after the unmatched ones in the
					// list.
					originalProject.People.Remove( originalPerson );

					originalPerson.Note = resolvedPerson.Note;
					originalPerson.ResearchNote = resolvedPerson.ResearchNote;
					originalPerson.FamilySearch = resolvedPerson.FamilySearch;
					originalPerson.ImageId = resolvedPerson.ImageId;
					
					// Facts and citations are matched by Id. Relationships are matched by
					// ClientId.
					foreach ( Fact resolvedFact in resolvedPerson.Facts )
					{
						string factID = resolvedFact.Id;
						Fact originalFact = originalPerson.Facts.Find( 
							delegate( Fact f){ return f.Id == factID;} );
						if ( originalFact != null )
						{
							originalPerson.Facts.Remove( originalFact );
							originalPerson.Facts.Add( resolvedFact );
						}
					}

					foreach ( Citation resolvedCitation in resolvedPerson.Citations )
					{
						string citationID = resolvedCitation.Id;
						Citation originalCitation = originalPerson.Citations.Find( 
							delegate( Citation c){ return c.Id == citationID;} );
						if ( originalCitation != null )
						{
							originalPerson.Citations.Remove( originalCitation );
							originalPerson.Citations.Add( resolvedCitation );
						}
					}

					foreach ( Relationship resolvedRelationship in resolvedPerson.Relationships )
					{
						string relID = resolvedRelationship.ClientId;
						Relationship originalRelationship = originalPerson.Relationships.Find( 
							delegate( Relationship r){ return r.ClientId == relID;} );
						if ( originalRelationship != null )
						{
							originalPerson.Relationships.Remove( originalRelationship );
							originalPerson.Relationships.Add( resolvedRelationship );
						}
					}

					originalProject.CropRects.Find(delegate(CropRect c){ return c.ClientId == originalPerson.ClientId || c.Id == originalPerson.Id; } );
					// The crop rect is taken from the resolved project and matches the person by
					// either ClientId or Id.
					CropRect personCropRect = resolvedProject.CropRects.FirstOrDefault(delegate(CropRect c){ return c.ClientId == originalPerson.ClientId || c.Id == originalPerson.Id; } );
					// The person's Operation becomes Nothing only when all of these hold: no
					// non-null fact, citation or relationship has any other operation; every
					// artifact reference's references are non-null and Nothing; a note exists with
					// Nothing; and a crop rect exists with Nothing. For example, if every fact is
					// Nothing but the note is null, the person's Operation is left as it was.
					if ( !originalPerson.Facts.Any(
						delegate(Fact fact) { return fact != null && fact.Operation != OperationType.Nothing; } ) )
					{
						if (!originalPerson.Citations.Any(
							delegate(Citation citation) { return citation != null && citation.Operation != OperationType.Nothing; }))
						{
							if (!originalPerson.Relationships.Any(
								delegate(Relationship relationship) { return relationship != null && relationship.Operation != OperationType.Nothing; }))
							{
								bool setToNothing = true;

								if ( originalPerson.Artifacts != null )
								{
									foreach ( ArtifactReference artifactReference in originalPerson.Artifacts )
									{
										// An artifact reference with an empty AllReferences passes
										// this check, because All returns true on an empty
										// sequence.
										if ( !artifactReference.AllReferences.All( 
											delegate( Identity reference){ return reference != null && reference.Operation == OperationType.Nothing;} ) )
										{
											setToNothing = false;
											break;
										}
									}
								}
	
								if ( originalPerson.Note == null || originalPerson.Note.Operation != OperationType.Nothing ||
									 personCropRect == null || personCropRect.Operation != OperationType.Nothing)
								{
									setToNothing = false;
								}

								if ( setToNothing )
								{
									originalPerson.Operation = OperationType.Nothing;
								}
							}			
						}
					}

					originalProject.People.Add(originalPerson );
				}
			}

			// Repositories and sources are replaced whole by the resolved instance, matched by Id.
			foreach ( Repository resolvedRepository in resolvedProject.Repositories )
			{
				string repID = resolvedRepository.Id;
				Repository originalRepository = originalProject.Repositories.Find( 
					delegate( Repository r){ return r.Id == repID;} );
				if ( originalRepository != null )
				{
					originalProject.Repositories.Remove( originalRepository );
					originalProject.Repositories.Add( resolvedRepository );
				}
			}

			foreach ( Source resolvedSource in resolvedProject.Sources )
			{
				string sourceID = resolvedSource.Id;
				Source originalSource = originalProject.Sources.Find( 
					delegate( Source s){ return s.Id == sourceID;} );
				if ( originalSource != null )
				{
					originalProject.Sources.Remove( originalSource );
					originalProject.Sources.Add( resolvedSource );
				}
			}

			foreach ( Artifact resolvedArtifact in resolvedProject.Artifacts )
			{
				string artifactID = resolvedArtifact.Id;
                Artifact originalArtifact = null;
				// NOTE:: The full artifacts from the server may have an Id if they have been referred to, even though
				// they were never downloaded to FTM.  If that is the case, they still need ta match on AmtId.
                if (string.IsNullOrEmpty(artifactID))
                {
                    artifactID = resolvedArtifact.AmtId;
                    originalArtifact = originalProject.Artifacts.Find(
                        delegate(Artifact r) { return r.AmtId == artifactID; });
                }
                else
                {
                    originalArtifact = originalProject.Artifacts.Find(
                        delegate(Artifact r) { return r.Id == artifactID; });
                }
				if ( originalArtifact != null )
				{
					originalProject.Artifacts.Remove( originalArtifact );
					originalProject.Artifacts.Add(resolvedArtifact);
				}
			}

			// Unlike the person lookup above, crop rects here match on Id alone.
			foreach ( CropRect resolvedCropRect in resolvedProject.CropRects )
			{
				string cropID = resolvedCropRect.Id;
				CropRect originalCropRect = originalProject.CropRects.Find( 
					delegate( CropRect r){ return r.Id == cropID;} );
				if ( originalCropRect != null )
				{
					originalProject.CropRects.Remove( originalCropRect );
					originalProject.CropRects.Add( resolvedCropRect );
				}
			}

			return originalProject;
		}

        private void AutoResolveConflictsDialog_Load( object sender, EventArgs e )
		{
			// The first column header gets the item count appended; a header reading "X" becomes
			// "X (3)" for three conflicts. The widths are 24%, 50% and 20% of the list width. A
			// 500-pixel list gives 120, 250 and 100, leaving 30 pixels unused.
			this.listViewConflicts.Items.AddRange(this.Presenter.GetConflictsForDisplay().ToArray());

            // Add a count of the conflicts to the header
            listViewConflicts.Columns[0].Text += " (" + listViewConflicts.Items.Count.ToString() + ")";

            listViewConflicts.Columns[0].Width = (int)((double)(listViewConflicts.Width) * 0.24);
            listViewConflicts.Columns[1].Width = (int)((double)(listViewConflicts.Width) * 0.5);
            listViewConflicts.Columns[2].Width = (int)((double)(listViewConflicts.Width) * 0.2);
        }

		/// <summary>
		/// Manual is checked by default in the designer. Only one radio button can be checked, so
		/// the branches are tried in order.
		/// </summary>
		private void buttonContinue_Click( object sender, EventArgs e )
		{
			if ( this.radioButtonFTM.Checked )
			{
				this.Presenter.ResolveFtm();
				this.DialogResult = DialogResult.OK;
				this.Close();
			}

			else if (this.radioButtonAncestry.Checked)
			{
				this.Presenter.ResolveAncestry();
				this.DialogResult = DialogResult.OK;
				this.Close();
			}

			else if ( this.radioButtonManual.Checked)
			{
				// The dialog is hidden while the manual dialog is open. If that dialog returns
				// anything other than OK, this dialog is shown again so the user can pick another
				// option.
				this.Visible = false;
				// IsSyncConflict must be set by the caller before this point, because its value is
				// passed straight to the presenter.
				DialogResult dr = this.Presenter.LaunchManualResoveDialog(this.IsSyncConflict);
				if ( dr == DialogResult.OK )
				{
					this.DialogResult = dr;
					this.Close();
				}
				else
				{
					this.Visible = true;
				}
			}

			else
			{
				this.Close();
			}
		}

		/// <summary>
		/// Shows the help for this dialog.
		/// </summary>
		private void buttonHelp_Click(object sender, EventArgs e)
		{
			// The dialog-level navigator and keyword come from the resource values applied to the
			// form in InitializeComponent.
			HelpUtility.ShowHelp(this.helpProvider.HelpNamespace,this.helpProvider.GetHelpNavigator(this), this.helpProvider.GetHelpKeyword(this));			
		}

        public Project OriginalAmtProject { get; set; }

        public bool IsSyncConflict { get; set; }
    }
}
