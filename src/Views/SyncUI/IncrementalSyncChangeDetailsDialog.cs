/*
 * Shows two sync change sets side by side in one dialog: the AMT changes in lvAMT and the FTM
 * changes in lvFTM. On Load a background worker walks each Project and builds a flat
 * List<ListViewItem> for each side. Each list sits in a field and in its list view's Tag, and
 * holds a bold count row for each of five sections (people, media, repositories, sources,
 * citations), followed by that section's rows. Names and titles come from the DataManager where an
 * Id allows a lookup, with fallbacks taken from the change data itself. Both list views run in
 * virtual mode and read rows from their Tag list, and they get a row count only when the worker
 * completes. Three links reuse the data: one copies a tab-separated copy to the clipboard, one
 * writes an HTML page from the Tag lists, and one writes a raw XML dump straight from the two
 * Project objects; the last two are saved to the temp folder and opened through the shell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using FTM.Data;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.UI.Common;
using FTM.UI.PlanModule.Properties;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using GlobalStrings=FTM.Shared.GlobalStrings;
using Settings=FTM.UI.PlanModule.Properties.Settings;
using Date = FTM.Sync.Data.Date;
using Place = FTM.Sync.Data.Place;
using Citation = FTM.Sync.Data.Citation;

namespace FTM.UI.PlanModule.Views.SyncUI
{
	/// <summary>
	/// Modal form that lists each change once with its operation ("New", "Changed" or "Deleted") in
	/// a second column. Nested rows such as a person's facts, media, notes and weblinks are
	/// indented by _padding for each level, and are drawn in a softer color than top-level rows.
	/// </summary>
	public class IncrementalSyncChangeDetailsDialog : Form
	{
		/// <summary>
		/// Source for display names and titles: people, facts, media, repositories, master sources
		/// and citations are all looked up through it by Id, and any lookup error is caught and
		/// treated as "no name".
		/// </summary>
		private readonly DataManager _dm;
		/// <summary>
		/// Change set shown in the left list view and written under the AmtChanges element of the
		/// raw XML; it may be null, in which case that side stays empty.
		/// </summary>
		private readonly Project _amtChanges;
		/// <summary>
		/// Change set shown in the right list view and written under the FtmChanges element of the
		/// raw XML; null is handled the same way as for the AMT side.
		/// </summary>
		private readonly Project _ftmChanges;

		/// <summary>
		/// Rows for lvAMT, created in bgWorker_DoWork and also stored in lvAMT.Tag, which is where
		/// the virtual list, the clipboard copy and the HTML export read them from.
		/// </summary>
		private List<ListViewItem> _amtLviList;
		/// <summary>
		/// Rows for lvFTM; stays null until the worker reaches the FTM side, which is why the
		/// completion handler reads its count with a null check.
		/// </summary>
		private List<ListViewItem> _ftmLviList;

		/// <summary>
		/// Fore color for top-level rows such as a person, a media item or a citation.
		/// </summary>
		private readonly Color _clrItem;
		/// <summary>
		/// Fore color for nested rows under a person or a citation, so they stand apart from the
		/// rows they belong to.
		/// </summary>
		private readonly Color _clrSubItem;
		/// <summary>
		/// One level of indentation, placed before nested row titles; two levels (six spaces) are
		/// used for media attached to a person's fact.
		/// </summary>
		private const string _padding = "   ";

		/// <summary>
		/// Starts false; the person filter and the relationship rows both depend on it, so
		/// relationship changes are listed only while it is true.
		/// </summary>
		private bool _includeRelationships = false;

		/// <summary>
		/// Both change sets must be passed before Load runs, because the worker reads the fields as
		/// soon as the form loads; dm must be non-null for any Id lookup to find a name.
		/// </summary>
		public IncrementalSyncChangeDetailsDialog(DataManager dm, Project amtChanges, Project ftmChanges)
		{
			InitializeComponent();

			// The size saved by the FormClosing handler is restored here, so the dialog reopens at
			// the size the user left it.
			Height = Settings.Default.SyncChangeDetailsDialogHeight;
			Width = Settings.Default.SyncChangeDetailsDialogWidth;
			helpProvider.HelpNamespace = Utils.GetHelpFilePath();

			_dm = dm;
			_amtChanges = amtChanges;
			_ftmChanges = ftmChanges;

			// panel formatting
			panelAMT.BackColor = Shared.Settings.Default.ControlLightColor;
			// These runtime colors from the shared settings replace the fixed colors
			// InitializeComponent gives both caption panels.
			panelAMT.BorderColor = Shared.Settings.Default.GrayTextColor;
			panelAMT.CaptionGradientBegin = Shared.Settings.Default.ControlDarkColor;
			panelAMT.CaptionGradientEnd = Shared.Settings.Default.ControlDarkDarkColor;
			panelFTM.BackColor = Shared.Settings.Default.ControlLightColor;
			panelFTM.BorderColor = Shared.Settings.Default.GrayTextColor;
			panelFTM.CaptionGradientBegin = Shared.Settings.Default.ControlDarkColor;
			panelFTM.CaptionGradientEnd = Shared.Settings.Default.ControlDarkDarkColor;

			// color settings
			_clrItem = SystemColors.ControlText;
			// Read once here and passed to every row that is built, so a change to the setting
			// takes effect only for a dialog opened afterwards.
			_clrSubItem = Shared.Settings.Default.ControlTextSoft;

			// set the form's help file path
			helpProvider.HelpNamespace = Utils.GetHelpFilePath();
		}

		/// <summary>
		/// BeginUpdate here is paired with EndUpdate in bgWorker_RunWorkerCompleted, so both lists
		/// stay frozen while their rows are built on the worker thread.
		/// </summary>
		private void IncrementalSyncChangeDetailsDialog_Load(object sender, System.EventArgs e)
		{
			lvAMT.BeginUpdate();
			lvFTM.BeginUpdate();
			// Starts filling both row lists off the UI thread; the form stays responsive, and the
			// lists show nothing until the worker completes.
			bgWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Asks the worker to stop; the Load* loops check CancellationPending and return early, so
		/// closing during a long load does not wait for every row to be built.
		/// </summary>
		private void IncrementalSyncChangeDetailsDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			bgWorker.CancelAsync();

			// The current size is stored here and read back in the constructor the next time the
			// dialog opens.
			Settings.Default.SyncChangeDetailsDialogHeight = Height;
			Settings.Default.SyncChangeDetailsDialogWidth = Width;

			try
			{
				// Any failure while saving the settings is swallowed, so closing the dialog never
				// fails on a settings write.
				Settings.Default.Save();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Shared by both list views: the first column takes whatever width the second column, a
		/// vertical scrollbar and a 4-pixel margin leave. For example, a 500-pixel view with a
		/// 120-pixel second column and a 17-pixel scrollbar gives 500 - 120 - 17 - 4 = 359.
		/// </summary>
		private void listView_SizeChanged(object sender, System.EventArgs e)
		{
			ListView lv = sender as ListView;
			if (lv != null) lv.Columns[0].Width = lv.Width - lv.Columns[1].Width - SystemInformation.VerticalScrollBarWidth - 4;
		}

		/// <summary>
		/// Virtual-mode callback for both lists: the row comes from the List&lt;ListViewItem&gt;
		/// kept in the sender's Tag, indexed by e.ItemIndex. The index stays within range because
		/// VirtualListSize is set from that same list's Count.
		/// </summary>
		private void listView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			ListView lv = sender as ListView;
			if (lv != null) e.Item = ((List<ListViewItem>)lv.Tag)[e.ItemIndex];
			// A sender that is not a ListView leaves e.Item null, and an empty row is supplied
			// instead, since virtual mode needs an item for every index it asks for.
			if (e.Item == null) e.Item = new ListViewItem(string.Empty);
		}

		/// <summary>
		/// Opens help with the namespace set in the constructor and with the navigator and keyword
		/// that InitializeComponent gave the form.
		/// </summary>
		private void buttonHelp_Click(object sender, EventArgs e)
		{
			HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
		}

		#region Background Worker Events
		/// <summary>
		/// Runs on the worker thread. The AMT list is filled completely before the FTM list is
		/// created, so a cancel or failure midway leaves _ftmLviList null or only partly filled.
		/// </summary>
		private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// AMT
			lvAMT.Tag = _amtLviList = new List<ListViewItem>();
			// Each Tag is assigned before LoadChanges runs, because AddListViewHeader,
			// AddListViewItem and the header removal all reach the row list through listView.Tag.
			LoadChanges(lvAMT, _amtChanges);

			// FTM
			lvFTM.Tag = _ftmLviList = new List<ListViewItem>();
			LoadChanges(lvFTM, _ftmChanges);
		}

		/// <summary>
		/// Nothing is reported: the worker enables progress reports but never calls ReportProgress,
		/// so this handler is never triggered.
		/// </summary>
		private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		}

		private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// This runs on the UI thread once the worker is finished, cancelled or failed. After a
			// cancel the lists may hold only part of the rows; a failure on the AMT side leaves the
			// FTM list unmade.
			lvAMT.VirtualListSize = _amtLviList.Count;
			// Setting VirtualListSize first makes the list ask for rows as soon as EndUpdate lets
			// it redraw.
			lvAMT.EndUpdate();

			lvFTM.VirtualListSize = _ftmLviList?.Count ?? 0;
			lvFTM.EndUpdate();
		}
		#endregion

		/// <summary>
		/// Fills one list view from one Project, one section after another. Each section is tied to
		/// a group by a fixed index, 0 to 4, so the five groups loaded from resources in
		/// InitializeComponent must stay in this order. A null project adds no rows at all, not
		/// even section headings.
		/// </summary>
		private void LoadChanges(ListView listView, Project changes)
		{
			if (changes == null) return;

			// People are filtered through Utils.SyncPersonHasChanges, while the other sections
			// list every item that has an operation.
			LoadPeople(listView, listView.Groups[0], changes.People);
			LoadMedia(listView, listView.Groups[1], changes.Artifacts);
			LoadRepositories(listView, listView.Groups[2], changes.Repositories);
			LoadSources(listView, listView.Groups[3], changes.Sources);
			// Citations are collected from the people list, since they hang off each Person and
			// not off the Project.
			LoadCitations(listView, listView.Groups[4], changes.People);
		}

		/// <summary>
		/// Adds a heading row, then one row for each person with a New, Changed or Deleted
		/// operation that also passes Utils.SyncPersonHasChanges. Under each such person it adds
		/// indented rows for media, facts, the note and weblinks, and relationships when
		/// _includeRelationships is set. The heading row is removed again if no person qualified.
		/// </summary>
		private void LoadPeople(ListView listView, ListViewGroup lvg, List<Person> list)
		{
			int count = 0;
			// The heading is added before the loop so that it sits above the rows it counts; its
			// placeholder text is replaced or the row removed once the count is known.
			ListViewItem lvi = AddListViewHeader(listView);
			if (list != null && 0 < list.Count)
			{
				foreach (Person person in list)
				{
					// A cancel returns at once and skips the heading update below, so the list may
					// be left with a heading that still shows its placeholder text.
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(person.Operation);
					if (!string.IsNullOrEmpty(operation))
					{
						// A "Changed" person without a ClientId is shown as "New"; the same rule
						// is applied to relationships, media, repositories and sources.
						if (person.Operation.Equals(OperationType.Changed) && string.IsNullOrEmpty(person.ClientId)) operation = GetOperationType(OperationType.New);

						if (Utils.SyncPersonHasChanges(person, _includeRelationships))
						{
							string title = GetPersonName(person, operation);
							AddListViewItem(listView, lvg, title, operation, _clrItem);
							// Only top-level person rows are counted; nested fact, media, note and
							// weblink rows do not add to the heading count.
							count++;

							LoadPersonMedia(listView, lvg, person, _padding);
							LoadPersonFacts(listView, lvg, person, _padding);
							LoadPersonNotes(listView, lvg, person, _padding);
							LoadPersonWeblinks(listView, lvg, person, _padding);

							if (_includeRelationships) LoadPersonRelationships(listView, lvg, person, _padding);

						}
					}
				}
			}

			if (0 < count)
			{
				// For example, three qualifying people turn the placeholder into the count format
				// filled with 3.
				lvi.Text = string.Format(GlobalStrings.SyncChangeLogPeopleCount, count);
			}
			else
			{
				((List<ListViewItem>)listView.Tag).Remove(lvi);
			}
			// The group header gets the same formatted count even when it is 0, while the heading
			// row is removed in that case.
			SetListViewGroupHeader(listView, lvg, GlobalStrings.SyncChangeLogPeopleCount, count);
		}

		/// <summary>
		/// Adds one indented row for every person reference with an operation on each of the
		/// person's artifact references that has an Id. An artifact with two changed person
		/// references therefore appears twice.
		/// </summary>
		private void LoadPersonMedia(ListView listView, ListViewGroup lvg, Person person, string padding)
		{
			if (person.Artifacts != null)
			{
				foreach (ArtifactReference artifactRef in person.Artifacts)
				{
					if (bgWorker.CancellationPending) return;
					// PersonReferences is enumerated without a null check, so every
					// ArtifactReference reached here must carry a list.
					foreach (PersonReference personRef in artifactRef.PersonReferences)
					{
						if (bgWorker.CancellationPending) return;
						string operation = GetOperationType(personRef.Operation);

						if (!string.IsNullOrEmpty(operation))
						{
							if (!string.IsNullOrEmpty(artifactRef.Id))
							{
								// The media title comes from _dm by artifact Id; a media item that
								// cannot be found leaves an empty name inside the formatted text.
								string title = string.Format(GlobalStrings.SyncChangeLogMediaItem, padding, GetMediaTitleByID(artifactRef.Id));
								AddListViewItem(listView, lvg, title, operation, _clrSubItem);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a row for each fact that changed itself or whose citation reference has an
		/// operation, and then adds that fact's changed media one level deeper.
		/// </summary>
		private void LoadPersonFacts(ListView listView, ListViewGroup lvg, Person person, string padding)
		{
			if (person.Facts != null)
			{
				foreach (Fact fact in person.Facts)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(fact.Operation);
					Citation citation;
					// Utils.SyncGetFactCitationRef gives the operation of the citation tied to
					// this fact; the citation it also returns through the out parameter is not
					// used here.
					OperationType citationOperation = Utils.SyncGetFactCitationRef(fact, person, out citation);
					string citationOpType = GetOperationType(citationOperation);

					if (!string.IsNullOrEmpty(operation) || !string.IsNullOrEmpty(citationOpType))
					{
						// A fact that only had its citation changed is labelled "Changed". For
						// example, an unchanged fact whose citation is New gets "Changed" with the
						// citation note format filled with "New" appended.
						if (string.IsNullOrEmpty(operation)) operation = GetOperationType(OperationType.Changed);
						if (!string.IsNullOrEmpty(citationOpType)) operation += string.Format(GlobalStrings.SyncChangeLogCitationNote, citationOpType);

						// The operation text passed here may already carry the citation note, and
						// it becomes the fallback title if no fact title can be built.
						string title = GetPersonFactTitle(fact, operation, padding);
						AddListViewItem(listView, lvg, title, operation, _clrSubItem);
						// The padding is doubled so that fact media rows appear nested under the
						// fact row.
						LoadPersonFactMedia(listView, lvg, person, fact, padding + _padding);
					}
				}
			}
		}

		/// <summary>
		/// Lists changed media tied to one fact. It searches all of the person's artifact
		/// references for fact references whose ToString() matches the fact's, so the match depends
		/// entirely on how both types format themselves.
		/// </summary>
		private void LoadPersonFactMedia(ListView listView, ListViewGroup lvg, Person person, Fact fact, string padding)
		{
			if (person.Artifacts != null)
			{
				foreach (ArtifactReference artifactRef in person.Artifacts)
				{
					if (bgWorker.CancellationPending) return;
					// FactReferences is enumerated without a null check, so each artifact
					// reference reached here needs a list.
					foreach (FactReference factRef in artifactRef.FactReferences)
					{
						if (bgWorker.CancellationPending) return;
						if (factRef.ToString() == fact.ToString())
						{
							string operation = GetOperationType(factRef.Operation);
							if (!string.IsNullOrEmpty(operation))
							{
								if (!string.IsNullOrEmpty(artifactRef.Id))
								{
									string factMediaTitle = string.Format(GlobalStrings.SyncChangeLogMediaItem, padding, GetMediaTitleByID(artifactRef.Id));
									AddListViewItem(listView, lvg, factMediaTitle, operation, _clrSubItem);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A person has at most one note; it is shown as one indented row with the fixed label
		/// "Note", and only when its operation maps to a known type.
		/// </summary>
		private void LoadPersonNotes(ListView listView, ListViewGroup lvg, Person person, string padding)
		{
			if (person.Note != null)
			{
				if (bgWorker.CancellationPending) return;
				string operation = GetOperationType(person.Note.Operation);
				if (string.IsNullOrEmpty(operation)) return;

				string title = padding + "Note";
				AddListViewItem(listView, lvg, title, operation, _clrSubItem);
			}
		}

		/// <summary>
		/// Adds one row for each relationship with a known operation. The role enum is lower-cased
		/// and the relative's name is looked up by relationship.Target; if the lookup fails, the
		/// name part of the row is empty.
		/// </summary>
		private void LoadPersonRelationships(ListView listView, ListViewGroup lvg, Person person, string padding)
		{
			if (person.Relationships != null)
			{
				foreach (var relationship in person.Relationships)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(relationship.Operation);

					if (!string.IsNullOrEmpty(operation))
					{
						if (relationship.Operation.Equals(OperationType.Changed) && string.IsNullOrEmpty(relationship.ClientId)) operation = GetOperationType(OperationType.New);

						string role = relationship.Role.ToString().ToLower();
						string relative = GetPersonNameByID(relationship.Target);
						string title = string.Format(GlobalStrings.SyncChangeLogRelationshipItem, padding, relative, role);
						AddListViewItem(listView, lvg, title, operation, _clrSubItem);
					}
				}
			}
		}

		/// <summary>
		/// Adds one row for each weblink with a known operation, showing its name and URL through
		/// the SyncChangeLogPeopleWebLink format.
		/// </summary>
		private void LoadPersonWeblinks(ListView listView, ListViewGroup lvg, Person person, string padding)
		{
			if (person.Weblinks != null)
			{
				foreach (var weblink in person.Weblinks)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(weblink.Operation);

					if (!string.IsNullOrEmpty(operation))
					{
						string title = string.Format(GlobalStrings.SyncChangeLogPeopleWebLink, padding, weblink.Name, weblink.Url);
						AddListViewItem(listView, lvg, title, operation, _clrSubItem);
					}
				}
			}
		}

		/// <summary>
		/// Same heading, count and removal pattern as LoadPeople, but without the
		/// SyncPersonHasChanges filter: every artifact whose operation maps to New, Changed or
		/// Deleted is listed, titled by GetMediaTitle.
		/// </summary>
		private void LoadMedia(ListView listView, ListViewGroup lvg, List<Artifact> list)
		{
			int count = 0;
			ListViewItem lvi = AddListViewHeader(listView);
			if (list != null)
			{
				foreach (Artifact artifact in list)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(artifact.Operation);
					if (!string.IsNullOrEmpty(operation))
					{
						if (artifact.Operation.Equals(OperationType.Changed) && string.IsNullOrEmpty(artifact.ClientId)) operation = GetOperationType(OperationType.New);

						string title = GetMediaTitle(artifact, operation);
						AddListViewItem(listView, lvg, title, operation, _clrItem);
						count++;
					}
				}
			}

			if (0 < count)
			{
				lvi.Text = string.Format(GlobalStrings.SyncChangeLogMediaCount, count);
			}
			else
			{
				((List<ListViewItem>)listView.Tag).Remove(lvi);
			}
			SetListViewGroupHeader(listView, lvg, GlobalStrings.SyncChangeLogMediaCount, count);
		}

		/// <summary>
		/// Same pattern for repositories; titles come from GetRepositoryTitle, which needs an Id
		/// that parses as an integer before it tries a lookup.
		/// </summary>
		private void LoadRepositories(ListView listView, ListViewGroup lvg, List<Repository> list)
		{
			int count = 0;
			ListViewItem lvi = AddListViewHeader(listView);
			if (list != null)
			{
				foreach (Repository repository in list)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(repository.Operation);
					if (!string.IsNullOrEmpty(operation))
					{
						if (repository.Operation.Equals(OperationType.Changed) && string.IsNullOrEmpty(repository.ClientId)) operation = GetOperationType(OperationType.New);

						string title = GetRepositoryTitle(repository, operation);
						AddListViewItem(listView, lvg, title, operation, _clrItem);
						count++;
					}
				}
			}

			if (0 < count)
			{
				lvi.Text = string.Format(GlobalStrings.SyncChangeLogRepositoryCount, count);
			}
			else
			{
				((List<ListViewItem>)listView.Tag).Remove(lvi);
			}
			SetListViewGroupHeader(listView, lvg, GlobalStrings.SyncChangeLogRepositoryCount, count);
		}

		/// <summary>
		/// Same pattern for sources; titles come from the master source found by Id, or else from
		/// the source's own Title.
		/// </summary>
		private void LoadSources(ListView listView, ListViewGroup lvg, List<Source> list)
		{
			int count = 0;
			ListViewItem lvi = AddListViewHeader(listView);
			if (list != null)
			{
				foreach (Source source in list)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(source.Operation);
					if (!string.IsNullOrEmpty(operation))
					{
						if (source.Operation.Equals(OperationType.Changed) && string.IsNullOrEmpty(source.ClientId)) operation = GetOperationType(OperationType.New);

						string title = GetSourceTitle(source, operation);
						AddListViewItem(listView, lvg, title, operation, _clrItem);
						count++;
					}
				}
			}

			if (0 < count)
			{
				lvi.Text = string.Format(GlobalStrings.SyncChangeLogSourceCount, count);
			}
			else
			{
				((List<ListViewItem>)listView.Tag).Remove(lvi);
			}
			SetListViewGroupHeader(listView, lvg, GlobalStrings.SyncChangeLogSourceCount, count);
		}

		/// <summary>
		/// Collects citations from every person whose own operation is known, removes duplicates
		/// into one dictionary keyed by citation, and then adds one row for each kept citation,
		/// followed by that citation's media. A parallel dictionary remembers the person each
		/// citation came from, so its media can be found.
		/// </summary>
		private void LoadCitations(ListView listView, ListViewGroup lvg, List<Person> list)
		{
			int count = 0;
			ListViewItem lvi = AddListViewHeader(listView);
			if (list != null)
			{
				// Both dictionaries always share the same keys; every add and remove below is done
				// to both together.
				Dictionary<string, Citation> citations = new Dictionary<string, Citation>();
				Dictionary<string, Person> people = new Dictionary<string, Person>();

				foreach (Person person in list)
				{
					if (bgWorker.CancellationPending) return;
					string operation = GetOperationType(person.Operation);
					if (!string.IsNullOrEmpty(operation))
					{
						// Citations is enumerated without a null check, so each person with an
						// operation must carry a citation list.
						foreach (Citation citation in person.Citations)
						{
							if (bgWorker.CancellationPending) return;
							operation = GetOperationType(citation.Operation);
							if (!string.IsNullOrEmpty(operation))
							{
								string key;
								if (!string.IsNullOrEmpty(citation.Id))
								{
									// Only the part before the first underscore identifies the
									// citation. For example, an Id of "12_3" with operation "New"
									// gives the key "12New".
									string[] ck = citation.Id.Split('_');
									if (operation.Equals(GetOperationType(OperationType.New)))
									{
										string oppKey = ck[0]+GetOperationType(OperationType.Changed);
										// A New citation is dropped if a Changed entry for the
										// same citation is already kept, so Changed wins.
										if (citations.Keys.Contains(oppKey)) continue;
									}
									else if (operation.Equals(GetOperationType(OperationType.Changed)))
									{
										string oppKey = ck[0]+GetOperationType(OperationType.New);
										if (citations.Keys.Contains(oppKey))
										{
											// A Changed citation replaces a New entry kept earlier
											// for the same citation, so whichever order they
											// arrive in, only the Changed one remains.
											citations.Remove(oppKey);
											people.Remove(oppKey);
										}
									}
									key = ck[0]+operation;
								}
								else
								{
									// Citations without an Id are keyed by AmtId alone, with no
									// operation suffix, so repeated AmtIds collapse into the first
									// one seen.
									key = citation.AmtId;
								}

								// A duplicate key keeps the first citation and the first person
								// seen for it.
								if (!citations.Keys.Contains(key))
								{
									citations.Add(key, citation);
									people.Add(key, person);
								}
							}
						}
					}
				}

				// Rows follow the dictionary's enumeration order, with no sorting.
				foreach (string key in citations.Keys)
				{
					if (bgWorker.CancellationPending) return;
					Citation citation;
					citations.TryGetValue(key, out citation);
					Person person;
					people.TryGetValue(key, out person);
					string operation = GetOperationType(citation.Operation);
					// A citation marked New that carries both an AmtId and an Id is shown as
					// "Changed".
					if (citation.Operation.Equals(OperationType.New) && !string.IsNullOrEmpty(citation.AmtId) && !string.IsNullOrEmpty(citation.Id))
					{
						operation = GetOperationType(OperationType.Changed);
					}
					string title = GetCitationTitle(citation, operation);
					AddListViewItem(listView, lvg, title, operation, _clrItem);
					count++;
					// The person stored with this key supplies the artifact references searched
					// for the citation's media.
					LoadCitationMedia(listView, lvg, citation, person, _padding);
				}
			}

			if (0 < count)
			{
				lvi.Text = string.Format(GlobalStrings.SyncChangeLogCitationCount, count);
			}
			else
			{
				((List<ListViewItem>)listView.Tag).Remove(lvi);
			}
			SetListViewGroupHeader(listView, lvg, GlobalStrings.SyncChangeLogCitationCount, count);
		}

		/// <summary>
		/// Adds changed media for one citation by searching the person's artifact references for
		/// citation references whose Id equals the citation's Id exactly, including the part after
		/// any underscore.
		/// </summary>
		private void LoadCitationMedia(ListView listView, ListViewGroup lvg, Citation citation, Person person, string padding)
		{
			if (person.Artifacts != null)
			{
				foreach (ArtifactReference artifactRef in person.Artifacts)
				{
					if (bgWorker.CancellationPending) return;
					foreach (CitationReference citationRef in artifactRef.CitationReferences)
					{
						if (bgWorker.CancellationPending) return;
						if (citationRef != null && citationRef.Id != null && citationRef.Id.Equals(citation.Id))
						{
							string operation = GetOperationType(citationRef.Operation);

							if (!string.IsNullOrEmpty(operation))
							{
								if (!string.IsNullOrEmpty(artifactRef.Id))
								{
									string title = string.Format(GlobalStrings.SyncChangeLogMediaItem, padding, GetMediaTitleByID(artifactRef.Id));
									AddListViewItem(listView, lvg, title, operation, _clrSubItem);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a bold row with a placeholder text and an empty second column, and returns it, so
		/// the caller can set its text to the section count or remove it. The row has no group and
		/// is the section heading inside the flat list.
		/// </summary>
		private ListViewItem AddListViewHeader(ListView listView)
		{
			var lvi = new ListViewItem(new string[] { "[Header Goes Here]", "" })
			{
				BackColor = FTM.Shared.Settings.Default.ControlColor,
				ForeColor = FTM.Shared.Settings.Default.ControlTextColor
			};
			lvi.Font = new Font(lvi.Font, FontStyle.Bold);
			((List<ListViewItem>)listView.Tag).Add(lvi);
			return lvi;
		}

		/// <summary>
		/// Appends one row with its title, operation, group and color to the list in listView.Tag;
		/// nothing is added once cancellation is pending.
		/// </summary>
		private void AddListViewItem(ListView listView, ListViewGroup lvg, string title, string operationType, Color foreColor)
		{
			if (bgWorker.CancellationPending) return;
			var lvi = new ListViewItem(new string[] { title, operationType }) { Group = lvg, ForeColor = foreColor };
			((List<ListViewItem>)listView.Tag).Add(lvi);
		}

		/// <summary>
		/// Sets a group caption from the worker thread by calling Invoke on the list view, which
		/// runs the change on the UI thread and waits for it to finish.
		/// </summary>
		private void SetListViewGroupHeader(ListView listView, ListViewGroup lvg, string format, int count)
		{
			if (bgWorker.CancellationPending) return;
			// For example, the people count format with count 0 still gives a caption, since the
			// header is set whatever the count.
			listView.Invoke(new MethodInvoker(() => lvg.Header = string.Format(format, count)));
		}

		#region Get Item Name or Title

		/// <summary>
		/// Maps an operation to the text in the second column; any other value returns an empty
		/// string, which every caller treats as "skip this item".
		/// </summary>
		private string GetOperationType(OperationType operationType)
		{
			if (operationType.Equals(OperationType.New)) return "New";
			if (operationType.Equals(OperationType.Changed)) return "Changed";
			if (operationType.Equals(OperationType.Deleted)) return "Deleted";
			return "";
		}

		/// <summary>
		/// Builds a person's display name: first the name held in _dm for person.Id; failing that,
		/// the first Name fact's Value, or its given and family names formatted and trimmed. If all
		/// of these are empty or an exception is thrown, a label is formatted from the action text.
		/// </summary>
		private string GetPersonName(Person person, String action)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(person.Id)) value = GetPersonNameByID(person.Id);

				if (string.IsNullOrEmpty(value))
				{
					if (person.Facts != null && 0 < person.Facts.Count)
					{
						foreach (var fact in person.Facts)
						{
							if (fact.Token.Equals(FactTokenName.Fact_Name))
							{
								// Only the first Name fact is used, because the loop breaks on it.
								value = !string.IsNullOrEmpty(fact.Value) ? fact.Value : string.Format(GlobalStrings.SyncChangeLogPeopleNameFact, fact.Given, fact.Family).Trim();
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			value = string.IsNullOrEmpty(value) ? string.Format(GlobalStrings.SyncChangeLogPeopleAction, action) : value;
			return value;
		}

		/// <summary>
		/// Returns the stored name for a person Id, or an empty string when the Id is empty, not
		/// found, or the lookup throws.
		/// </summary>
		private string GetPersonNameByID(string idIn)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(idIn))
				{
					IPerson person = _dm.People.Get(idIn);
					if (person != null) value = person.Name.ToString();
				}
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Builds a fact row title: with an Id, the fact type is looked up and formatted with the
		/// padding and the fact's value; otherwise the fact token is used. If both fail, the row
		/// gets a label formatted from the action through SyncChangeLogMediaAction.
		/// </summary>
		private string GetPersonFactTitle(Fact fact, string action, string padding)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(fact.Id))
				{
					string title = GetPersonFactTitleByID(fact.Id);
					// With non-empty padding this format always returns text, even if the type
					// lookup returned nothing, so the token branch below is reached only for facts
					// without an Id.
					value = string.Format(GlobalStrings.SyncChangeLogPeopleFactItem, padding, title, fact.Value);
				}
				if (string.IsNullOrEmpty(value))
				{
					if (!string.IsNullOrEmpty(fact.Token.ToString()))
					{
						value = string.Format(GlobalStrings.SyncChangeLogPeopleFactItem, padding, fact.Token, fact.Value);
					}
				}
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return (!string.IsNullOrEmpty(value) ? value : string.Format(GlobalStrings.SyncChangeLogMediaAction, action));
		}

		/// <summary>
		/// Looks up a fact by the part of its Id before the first underscore and returns its type
		/// as a string, or an empty string on any failure.
		/// </summary>
		private string GetPersonFactTitleByID(string idIn)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(idIn))
				{
					string[] keys = idIn.Split('_');
					IFact fact = _dm.Facts.Get(keys[0]);
					if (fact != null) value = fact.Type.ToString();
				}
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Prefers the media title held in _dm for artifact.Id, then the artifact's own Name, then
		/// a label formatted from the action.
		/// </summary>
		private string GetMediaTitle(Artifact artifact, String action)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(artifact.Id)) value = GetMediaTitleByID(artifact.Id);
				if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(artifact.Name)) value = artifact.Name;
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return (!string.IsNullOrEmpty(value) ? value : string.Format(GlobalStrings.SyncChangeLogMediaAction, action));
		}

		/// <summary>
		/// Returns the media item's string form for an Id, or an empty string when the Id is empty,
		/// not found or the lookup throws. The three media row builders all use it.
		/// </summary>
		private string GetMediaTitleByID(String idIn)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(idIn))
				{
					IMedia media = _dm.Media.Get(idIn);
					if (media != null) value = media.ToString();
				}
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Prefers the stored repository for the Id, then the repository's Name, then a label
		/// formatted from the action.
		/// </summary>
		private string GetRepositoryTitle(Repository repository, String action)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(repository.Id)) value = GetRepositoryTitleByID(repository.Id);
				if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(repository.Name)) value = repository.Name;
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return (!string.IsNullOrEmpty(value) ? value : string.Format(GlobalStrings.SyncChangeLogRepositoryAction, action));
		}

		/// <summary>
		/// Repository Ids are looked up as integers; an Id that does not parse, such as "R12",
		/// returns an empty string without a lookup, so the caller falls back to the Name.
		/// </summary>
		private string GetRepositoryTitleByID(String idIn)
		{
			int repoId;
			string value = string.Empty;
			try
			{
				if (int.TryParse(idIn, out repoId))
				{
					IRepository repository = _dm.Repositories.Get(repoId);
					if (repository != null) value = repository.ToString();
				}
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return value;
		}

		private string GetSourceTitle(Source source, String action)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(source.Id)) value = GetSourceTitleByID(source.Id);
				if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(source.Title)) value = source.Title;
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return (!string.IsNullOrEmpty(value) ? value : string.Format(GlobalStrings.SyncChangeLogSourceAction, action));
		}

		/// <summary>
		/// Unlike the other lookups this one has no empty check of its own; GetSourceTitle calls it
		/// only with a non-empty Id, and any exception still yields an empty string.
		/// </summary>
		private string GetSourceTitleByID(String idIn)
		{
			string value = string.Empty;
			try
			{
				IMasterSource mastersource = _dm.MasterSources.Get(idIn);
				if (mastersource != null) value = mastersource.ToString();
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Builds a citation title. With an Id it uses only the stored citation and never falls
		/// back to page or text; without one it joins page and text, each ending in a period. For
		/// example, Page "p. 12" and Text "Birth record" give "p. 12. Birth record.".
		/// </summary>
		private string GetCitationTitle(Citation citation, String action)
		{
			string value = string.Empty;
			try
			{
				if (!string.IsNullOrEmpty(citation.Id))
				{
					value = GetCitationTitleByID(citation.Id);
				}
				else if (string.IsNullOrEmpty(value))
				{
					if (!string.IsNullOrEmpty(citation.Page)) value = citation.Page + ".";
					if (!string.IsNullOrEmpty(citation.Text))
					{
						if (!string.IsNullOrEmpty(value)) value += " ";
						value += citation.Text + ".";
					}
				}
				// A title containing "rtf1" is taken to be RTF and converted to plain text, so the
				// raw markup never reaches the row.
				if (!string.IsNullOrEmpty(value) && value.Contains("rtf1")) value = MyFamily.Shared.Data.RtfUtils.RtfToText(value, true);
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return (!string.IsNullOrEmpty(value) ? value : string.Format(GlobalStrings.SyncChangeLogCitationAction, action));
		}

		/// <summary>
		/// Looks up a citation by the part of its Id before the first underscore, the same key part
		/// used to find duplicates in LoadCitations.
		/// </summary>
		private string GetCitationTitleByID(String idIn)
		{
			string value = string.Empty;
			try
			{
				string[] keys = idIn.Split('_');
				ICitation citation = _dm.Citations.Get(keys[0]);
				if (citation != null) value = citation.ToString();
			}
			catch (Exception)
			{
				value = string.Empty;
			}
			return value;
		}
		#endregion

		/// <summary>
		/// Copies both row lists to the clipboard as text with the columns separated by tabs.
		/// </summary>
		private void linkCopyClipboard_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			CopyLogToClipboard();
		}

		/// <summary>
		/// Writes a caption, the column header texts and then every row from each Tag list, heading
		/// rows included, with the AMT side first and a dashed separator line between the two
		/// sides. A side whose Tag holds no list gets its caption and column headers only.
		/// </summary>
		private void CopyLogToClipboard()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(GlobalStrings.SyncChangeLogChangesFromAncestry);
			sb.AppendLine();
			sb.AppendLine(string.Format("{0}\t{1}", lvAMT.Columns[0].Text, lvAMT.Columns[1].Text));

			var lvilist = lvAMT.Tag as List<ListViewItem>;
			if (lvilist != null)
			{
				foreach (var lvi in lvilist)
				{
					// Heading rows have two sub-items because AddListViewHeader creates them with
					// two strings, so SubItems[1] exists for every row.
					sb.AppendLine(string.Format("{0}\t{1}", lvi.SubItems[0].Text, lvi.SubItems[1].Text));
				}
			}

			sb.AppendLine();
			sb.AppendLine("----------");
			sb.AppendLine();
			sb.AppendLine(GlobalStrings.SyncChangeLogChangesFromFTM);
			sb.AppendLine();
			sb.AppendLine(string.Format("{0}\t{1}", lvFTM.Columns[0].Text, lvFTM.Columns[1].Text));

			lvilist = lvFTM.Tag as List<ListViewItem>;
			if (lvilist != null)
			{
				foreach (var lvi in lvilist)
				{
					sb.AppendLine(string.Format("{0}\t{1}", lvi.SubItems[0].Text, lvi.SubItems[1].Text));
				}
			}

			if (0 < sb.Length) Clipboard.SetText(sb.ToString());
		}

		/// <summary>
		/// Builds an HTML page from both row lists, writes it to a fixed file name in the temp
		/// folder, replacing any earlier copy, and opens it with the shell's default handler for
		/// .html files.
		/// </summary>
		private void linkViewHTML_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			WriteHeader(sb);
			WriteChanges(sb, lvAMT, GlobalStrings.SyncChangeLogChangesFromAncestry);
			WriteChanges(sb, lvFTM, GlobalStrings.SyncChangeLogChangesFromFTM);
			WriteFooter(sb);

			string path = Path.Combine(FileUtils.TempDirectory, "FtmSyncChanges.html");
			File.WriteAllText(path, sb.ToString());
			System.Diagnostics.Process.Start(path);
		}

		/// <summary>
		/// Writes the document type, head and title, then a banner image whose absolute URL comes
		/// from the location provider, and a rule.
		/// </summary>
		private void WriteHeader(StringBuilder sb)
		{
			sb.AppendLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
			sb.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\" >");
			sb.AppendLine("<head>");
			sb.AppendLine(" <title>Family Tree Maker - Sync Change Log</title>");
			sb.AppendLine("</head>");
			sb.AppendLine("<body style=\"font-size: medium;\">");
			sb.AppendLine(" <div style=\"padding: 10px; background-color: #eff2d3\">");
			sb.AppendLine("  <img src=\"" + MyFamily.Shared.LocationConfiguration.LocationProvider.Current.GetFamilyTreeMakerImageURL("HeaderLogo.gif").AbsoluteUri + "\" alt=\"Family Tree Maker\" />");
			sb.AppendLine(" </div>");
			sb.AppendLine(" <hr>");
		}

		/// <summary>
		/// Writes one side as a 600-pixel table: a caption, the column header row, then one table
		/// row for each list row. Captions and cell texts are HTML-encoded before they are written.
		/// </summary>
		private void WriteChanges(StringBuilder sb, ListView listView, string caption)
		{
			sb.AppendLine(" <div>");
			sb.AppendLine("  <h2 style=\"color: #83381f\">"+System.Net.WebUtility.HtmlEncode(caption)+"</h2>");
			sb.AppendLine("  <table border=\"1\" width=\"600\">");
			sb.AppendLine("  <tr style=\"font-size: large; background-color: #afbc22\">");
			sb.AppendLine("    <td width=\"75%\"><strong>"+System.Net.WebUtility.HtmlEncode(listView.Columns[0].Text)+"</strong></td>");
			sb.AppendLine("    <td width=\"25%\"><strong>"+System.Net.WebUtility.HtmlEncode(listView.Columns[1].Text)+"</strong></td>");
			sb.AppendLine("  </tr>");

			var lvilist = listView.Tag as List<ListViewItem>;
			if (lvilist != null)
			{
				foreach (var lvi in lvilist)
				{
					// Heading rows are recognized only by these literal English prefixes. If the
					// count formats in GlobalStrings start differently, for instance after
					// translation, headings are written as ordinary two-cell rows.
					if (lvi.Text.StartsWith("People (") || lvi.Text.StartsWith("Media (") || lvi.Text.StartsWith("Repositories (") || lvi.Text.StartsWith("Sources (") || lvi.Text.StartsWith("Citations ("))
					{
						sb.AppendLine("  <tr style=\"background-color: #eff2d3\">");
						sb.AppendLine("   <td colspan=\"2\"><strong><i>"+System.Net.WebUtility.HtmlEncode(lvi.Text)+"</i></strong></td>");
						sb.AppendLine("  </tr>");
					}
					else
					{
						sb.AppendLine("  <tr>");
						// Spaces become &nbsp; so the three-space indents of nested rows survive,
						// since HTML would otherwise collapse them.
						sb.AppendLine("   <td width=\"75%\">" + System.Net.WebUtility.HtmlEncode(lvi.SubItems[0].Text ?? string.Empty).Replace(" ", "&nbsp;") + "</td>");
						sb.AppendLine("   <td width=\"25%\">" + System.Net.WebUtility.HtmlEncode(lvi.SubItems[1].Text ?? string.Empty).Replace(" ", "&nbsp;") + "</td>");
						sb.AppendLine("  </tr>");
					}
				}
			}

			sb.AppendLine("  </table>");
			sb.AppendLine("</div>");
			sb.AppendLine("<br>");
		}

		/// <summary>
		/// Closes the body and html elements opened by WriteHeader; the document is complete only
		/// after both have been written.
		/// </summary>
		private void WriteFooter(StringBuilder sb)
		{
			sb.AppendLine("</body>");
			sb.AppendLine("</html>");
		}

		/// <summary>
		/// Dumps both Project objects as XML to syncdata.xml in the temp folder and opens it. The
		/// dump reads the change data directly, so it also shows items that the list views filter
		/// out.
		/// </summary>
		private void linkViewRawData_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			// CheckCharacters is off, so characters that are invalid in XML are written as they
			// are instead of throwing, and the XML declaration is left out.
			XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, CheckCharacters = false };
			XmlWriter xml = XmlWriter.Create(sb, settings);
			xml.WriteStartDocument();
			xml.WriteStartElement("SyncDetails");
			WriteProject(xml, _amtChanges, "AmtChanges");
			WriteProject(xml, _ftmChanges, "FtmChanges");
			xml.WriteEndElement();
			xml.WriteEndDocument();
			// Flush moves the buffered output into the StringBuilder; without it the string
			// written to the file could be incomplete.
			xml.Flush();
			string path = Path.Combine(FileUtils.TempDirectory, "syncdata.xml");
			File.WriteAllText(path, sb.ToString());
			System.Diagnostics.Process.Start(path);
		}

		/// <summary>
		/// Writes one project under the given tag. The identity attributes must be written right
		/// after the start element, before any child element, because XmlWriter throws if an
		/// attribute follows content. A null project writes nothing at all.
		/// </summary>
		private void WriteProject(XmlWriter writer, Project project, string tag)
		{
			if (project == null) return;
			writer.WriteStartElement(tag);
			WriteIdentity(writer, project);
			WritePeople(writer, project.People);
			WriteArtifacts(writer, project.Artifacts);
			WriteRepositories(writer, project.Repositories);
			WriteSources(writer, project.Sources);
			WriteHints(writer, project.Hints);
			WriteStatistics(writer, project.Statistics);
			WriteInfo(writer, project.Info);
			WriteElement(writer, "Name", project.Name);
			WriteElement(writer, "Description", project.Description);
			WriteElement(writer, "RootPerson", project.RootPerson);
			WriteElement(writer, "Version", project.Version);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes a simple text element; a null or empty text gives an element with no content, so
		/// every listed field appears in the dump even when it is unset.
		/// </summary>
		private void WriteElement(XmlWriter writer, string element, string text)
		{
			writer.WriteStartElement(element);
			writer.WriteString(text);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes six attributes onto the element that is currently open, so it must be called
		/// directly after WriteStartElement. A null identity adds no attributes.
		/// </summary>
		private void WriteIdentity(XmlWriter writer, Identity identity)
		{
			if (identity == null) return;
			writer.WriteStartAttribute("IsSelfClosing");
			writer.WriteString(identity.IsSelfClosing.ToString());
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("ConflictResolutionType");
			writer.WriteString(identity.ConflictResolution.ToString());
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("OperationType");
			writer.WriteString(identity.Operation.ToString());
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("ClientId");
			writer.WriteString(identity.ClientId);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("AmtId");
			writer.WriteString(identity.AmtId);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("Id");
			writer.WriteString(identity.Id);
			writer.WriteEndAttribute();
		}

		/// <summary>
		/// Writes Year, Month and Day as attributes, then the free-text Value as a child element.
		/// </summary>
		private void WriteDate(XmlWriter writer, Date date)
		{
			if (date == null) return;
			writer.WriteStartElement("Date");
			writer.WriteStartAttribute("Year");
			writer.WriteString(date.Year.ToString());
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("Month");
			writer.WriteString(date.Month.ToString());
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("Day");
			writer.WriteString(date.Day.ToString());
			writer.WriteEndAttribute();
			WriteElement(writer, "Value", date.Value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the place parts as attributes and the full place text as a Value child; null
		/// parts give empty attribute values.
		/// </summary>
		private void WritePlace(XmlWriter writer, Place place)
		{
			if (place == null) return;
			writer.WriteStartElement("Place");
			writer.WriteStartAttribute("Country");
			writer.WriteString(place.Country);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("State");
			writer.WriteString(place.State);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("County");
			writer.WriteString(place.County);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("City");
			writer.WriteString(place.City);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("Township");
			writer.WriteString(place.Township);
			writer.WriteEndAttribute();
			WriteElement(writer, "Value", place.Value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// A note is written with its identity attributes, so its own operation is visible in the
		/// dump.
		/// </summary>
		private void WriteNote(XmlWriter writer, Note note)
		{
			if (note == null) return;
			writer.WriteStartElement("Note");
			WriteIdentity(writer, note);
			WriteElement(writer, "Value", note.Value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Every writer below follows the same pattern: a null list writes no element at all, while
		/// an empty list writes an empty wrapper element.
		/// </summary>
		private void WritePeople(XmlWriter writer, List<Person> people)
		{
			if (people == null) return;
			writer.WriteStartElement("People");
			foreach (var person in people)
			{
				WritePerson(writer, person);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the identity, then facts, relationships, citations, artifact references,
		/// weblinks, the note and the image id, in that order; null children are skipped by their
		/// writers.
		/// </summary>
		private void WritePerson(XmlWriter writer, Person person)
		{
			if (person == null) return;
			writer.WriteStartElement("Person");
			WriteIdentity(writer, person);
			WriteFacts(writer, person.Facts);
			WriteRelationships(writer, person.Relationships);
			WriteCitations(writer, person.Citations);
			WriteArtifactReferences(writer, person.Artifacts);
			WriteWeblinks(writer, person.Weblinks);
			WriteNote(writer, person.Note);
			WriteElement(writer, "ImageId", person.ImageId);
			writer.WriteEndElement();
		}

		private void WriteFacts(XmlWriter writer, List<Fact> facts)
		{
			if (facts == null) return;
			writer.WriteStartElement("Facts");
			foreach (Fact fact in facts) WriteFact(writer, fact);
			writer.WriteEndElement();
		}

		/// <summary>
		/// A fact's artifact references are written inside the fact, separate from the person-level
		/// Artifacts list.
		/// </summary>
		private void WriteFact(XmlWriter writer, Fact fact)
		{
			if (fact == null) return;
			writer.WriteStartElement("Fact");
			WriteIdentity(writer, fact);
			WriteElement(writer, "Token", fact.Token.ToString());
			WriteElement(writer, "Type", fact.Type);
			WriteElement(writer, "Given", fact.Given);
			WriteElement(writer, "Family", fact.Family);
			WriteElement(writer, "Suffix", fact.Suffix);
			WritePlace(writer, fact.Place);
			WriteDate(writer, fact.Date);
			WriteArtifactReferences(writer, fact.Artifacts);
			WriteElement(writer, "Value", fact.Value);
			writer.WriteEndElement();
		}

		private void WriteRelationships(XmlWriter writer, List<Relationship> relationships)
		{
			if (relationships == null) return;
			writer.WriteStartElement("Relationships");
			foreach (Relationship relationship in relationships) WriteRelationship(writer, relationship);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Nature and Role are written through their ToString forms.
		/// </summary>
		private void WriteRelationship(XmlWriter writer, Relationship relationship)
		{
			if (relationship == null) return;
			writer.WriteStartElement("Relationship");
			WriteIdentity(writer, relationship);
			WriteElement(writer, "Nature", relationship.Nature.ToString());
			WriteElement(writer, "Role", relationship.Role.ToString());
			writer.WriteEndElement();
		}

		private void WriteCitations(XmlWriter writer, List<Citation> citations)
		{
			if (citations == null) return;
			writer.WriteStartElement("Citations");
			foreach (Citation citation in citations) WriteCitation(writer, citation);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the citation's fields, its date, its note, its artifacts and its references;
		/// References uses the same writer as the citation references held on artifacts.
		/// </summary>
		private void WriteCitation(XmlWriter writer, Citation citation)
		{
			if (citation == null) return;
			writer.WriteStartElement("Citation");
			WriteIdentity(writer, citation);
			WriteElement(writer, "SourceId", citation.SourceId);
			WriteElement(writer, "PersonId", citation.PersonId);
			WriteElement(writer, "DatabaseId", citation.DatabaseId);
			WriteElement(writer, "RecordId", citation.RecordId);
			WriteElement(writer, "Page", citation.Page);
			WriteDate(writer, citation.Date);
			WriteElement(writer, "Link", citation.Link);
			WriteElement(writer, "Text", citation.Text);
			WriteNote(writer, citation.Note);
			WriteElement(writer, "ReadOnly", citation.ReadOnly.ToString());
			WriteArtifactReferences(writer, citation.Artifacts);
			WriteCitationReferences(writer, citation.References);
			writer.WriteEndElement();
		}

		private void WriteArtifactReferences(XmlWriter writer, List<ArtifactReference> references)
		{
			if (references == null) return;
			writer.WriteStartElement("Artifacts");
			foreach (ArtifactReference reference in references) WriteArtifactReference(writer, reference);
			writer.WriteEndElement();
		}

		/// <summary>
		/// An artifact reference has no identity attributes of its own here; only the four lists of
		/// references it holds are written.
		/// </summary>
		private void WriteArtifactReference(XmlWriter writer, ArtifactReference reference)
		{
			if (reference == null) return;
			writer.WriteStartElement("ArtifactReference");
			WritePersonReferences(writer, reference.PersonReferences);
			WriteFactReferences(writer, reference.FactReferences);
			WriteCitationReferences(writer, reference.CitationReferences);
			WriteAllReferences(writer, reference.AllReferences);
			writer.WriteEndElement();
		}

		private void WritePersonReferences(XmlWriter writer, List<PersonReference> references)
		{
			if (references == null) return;
			writer.WriteStartElement("PersonReferences");
			foreach (PersonReference reference in references) WritePersonReference(writer, reference);
			writer.WriteEndElement();
		}

		private void WritePersonReference(XmlWriter writer, PersonReference reference)
		{
			if (reference == null) return;
			writer.WriteStartElement("PersonReference");
			WriteIdentity(writer, reference);
			writer.WriteEndElement();
		}

		private void WriteFactReferences(XmlWriter writer, List<FactReference> references)
		{
			if (references == null) return;
			writer.WriteStartElement("FactReferences");
			foreach (FactReference reference in references) WriteFactReference(writer, reference);
			writer.WriteEndElement();
		}

		private void WriteFactReference(XmlWriter writer, FactReference reference)
		{
			if (reference == null) return;
			writer.WriteStartElement("FactReference");
			WriteIdentity(writer, reference);
			WriteElement(writer, "PersonId", reference.PersonId);
			WriteElement(writer, "FactId", reference.FactId);
			writer.WriteEndElement();
		}

		private void WriteCitationReferences(XmlWriter writer, List<CitationReference> references)
		{
			if (references == null) return;
			writer.WriteStartElement("CitationReferences");
			foreach (CitationReference reference in references) WriteCitationReference(writer, reference);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Each citation reference is written as a "Reference" element, whatever list it comes
		/// from.
		/// </summary>
		private void WriteCitationReference(XmlWriter writer, CitationReference reference)
		{
			if (reference == null) return;
			writer.WriteStartElement("Reference");
			WriteIdentity(writer, reference);
			WriteElement(writer, "PersonId", reference.PersonId);
			WriteElement(writer, "FactId", reference.FactId);
			WriteElement(writer, "Quality", reference.Quality);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The wrapper element has the same name as each item inside it.
		/// </summary>
		private void WriteCommentReferences(XmlWriter writer, List<CommentReference> references)
		{
			if (references == null) return;
			writer.WriteStartElement("CommentReference");
			foreach (CommentReference reference in references) WriteCommentReference(writer, reference);
			writer.WriteEndElement();
		}

		private void WriteCommentReference(XmlWriter writer, CommentReference reference)
		{
			if (reference == null) return;
			writer.WriteStartElement("CommentReference");
			WriteIdentity(writer, reference);
			WriteElement(writer, "CitationId", reference.CitationId);
			WriteElement(writer, "Subject", reference.Subject);
			WriteElement(writer, "Comment", reference.Comment);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Each entry becomes an AllReference element holding only identity attributes; a null
		/// entry becomes an empty element, because WriteIdentity ignores null.
		/// </summary>
		private void WriteAllReferences(XmlWriter writer, List<Identity> references)
		{
			if (references == null) return;
			writer.WriteStartElement("AllReferences");
			foreach (Identity reference in references)
			{
				writer.WriteStartElement("AllReference");
				WriteIdentity(writer, reference);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		private void WriteArtifacts(XmlWriter writer, List<Artifact> artifacts)
		{
			if (artifacts == null) return;
			writer.WriteStartElement("Artifacts");
			foreach (Artifact artifact in artifacts) WriteArtifact(writer, artifact);
			writer.WriteEndElement();
		}

		/// <summary>
		/// An artifact's single person, fact, citation and comment references are each written only
		/// when set, because every one of these writers returns on null.
		/// </summary>
		private void WriteArtifact(XmlWriter writer, Artifact artifact)
		{
			if (artifact == null) return;
			writer.WriteStartElement("Artifact");
			WriteIdentity(writer, artifact);
			WriteElement(writer, "ImageId", artifact.ImageId);
			WriteElement(writer, "DocStoreId", artifact.DocStoreId);
			WriteElement(writer, "Location", artifact.Location);
			WriteElement(writer, "Thumbnail", artifact.Thumbnail);
			WriteElement(writer, "Name", artifact.Name);
			WriteElement(writer, "Size", artifact.Size);
			WriteElement(writer, "Type", artifact.Type);
			WriteElement(writer, "SubType", artifact.SubType);
			WriteElement(writer, "Category", artifact.Category);
			WriteDate(writer, artifact.Date);
			WritePlace(writer, artifact.Place);
			WriteElement(writer, "Description", artifact.Description);
			WriteElement(writer, "Metadata", artifact.Metadata);
			WriteElement(writer, "IsTreeOwned", artifact.IsTreeOwned.ToString());
			WritePersonReference(writer, artifact.PersonReference);
			WriteFactReference(writer, artifact.FactReference);
			WriteCitationReference(writer, artifact.CitationReference);
			WriteCommentReference(writer, artifact.CommentReference);
			writer.WriteEndElement();
		}

		private void WriteRepositories(XmlWriter writer, List<Repository> repositories)
		{
			if (repositories == null) return;
			writer.WriteStartElement("Repositories");
			foreach (Repository repository in repositories) WriteRepository(writer, repository);
			writer.WriteEndElement();
		}

		private void WriteRepository(XmlWriter writer, Repository repository)
		{
			if (repository == null) return;
			writer.WriteStartElement("Repository");
			WriteIdentity(writer, repository);
			WriteElement(writer, "Name", repository.Name);
			WriteElement(writer, "Phone", repository.Phone);
			WriteElement(writer, "Address", repository.Address);
			WriteElement(writer, "Email", repository.Email);
			WriteElement(writer, "CallNumber", repository.CallNumber);
			WriteNote(writer, repository.Note);
			writer.WriteEndElement();
		}

		private void WriteSources(XmlWriter writer, List<Source> sources)
		{
			if (sources == null) return;
			writer.WriteStartElement("Sources");
			foreach (Source source in sources) WriteSource(writer, source);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The call number is written under the element name "CallNumer", and this is the name that
		/// appears in the dump.
		/// </summary>
		private void WriteSource(XmlWriter writer, Source source)
		{
			if (source == null) return;
			writer.WriteStartElement("Source");
			WriteIdentity(writer, source);
			WriteElement(writer, "RepositoryId", source.RepositoryId);
			WriteElement(writer, "DatabaseId", source.DatabaseId);
			WriteElement(writer, "Title", source.Title);
			WriteElement(writer, "Author", source.Author);
			WriteElement(writer, "Publisher", source.Publisher);
			WriteElement(writer, "PublishLocation", source.PublishLocation);
			WriteElement(writer, "PublishDate", source.PublishDate);
			WriteElement(writer, "CallNumer", source.CallNumber);
			WriteNote(writer, source.Note);
			WriteElement(writer, "ReadOnly", source.ReadOnly.ToString());
			writer.WriteEndElement();
		}

		private void WriteHints(XmlWriter writer, List<Hint> hints)
		{
			if (hints == null) return;
			writer.WriteStartElement("Hints");
			foreach (Hint hint in hints) WriteHint(writer, hint);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Only the identity attributes and the FtmGuid of a hint are written.
		/// </summary>
		private void WriteHint(XmlWriter writer, Hint hint)
		{
			if (hint == null) return;
			writer.WriteStartElement("Hint");
			WriteIdentity(writer, hint);
			WriteElement(writer, "FtmGuid", hint.FtmGuid.ToString());
			writer.WriteEndElement();
		}

		private void WriteArtifactErrors(XmlWriter writer, List<ArtifactError> errors)
		{
			if (errors == null) return;
			writer.WriteStartElement("ArtifactErrors");
			foreach (ArtifactError error in errors) WriteArtifactError(writer, error);
			writer.WriteEndElement();
		}

		private void WriteArtifactError(XmlWriter writer, ArtifactError error)
		{
			if (error == null) return;
			writer.WriteStartElement("ArtifactError");
			WriteIdentity(writer, error);
			WriteElement(writer, "Message", error.Message);
			writer.WriteEndElement();
		}
		private void WriteWeblinks(XmlWriter writer, List<Weblink> weblinks)
		{
			if (weblinks == null) return;
			writer.WriteStartElement("Weblinks");
			foreach (Weblink weblink in weblinks) WriteWeblink(writer, weblink);
			writer.WriteEndElement();
		}

		private void WriteWeblink(XmlWriter writer, Weblink weblink)
		{
			if (weblink == null) return;
			writer.WriteStartElement("Weblink");
			WriteIdentity(writer, weblink);
			WriteElement(writer, "Name", weblink.Name);
			WriteElement(writer, "Url", weblink.Url);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes every counter as text, then any artifact errors under an ArtifactErrors element.
		/// </summary>
		private void WriteStatistics(XmlWriter writer, Statistics statistics)
		{
			if (statistics == null) return;
			writer.WriteStartElement("Statistics");
			WriteElement(writer, "People", statistics.People.ToString());
			WriteElement(writer, "Relationships", statistics.Relationships.ToString());
			WriteElement(writer, "Facts", statistics.Facts.ToString());
			WriteElement(writer, "Notes", statistics.Notes.ToString());
			WriteElement(writer, "References", statistics.References.ToString());
			WriteElement(writer, "Sources", statistics.Sources.ToString());
			WriteElement(writer, "Citations", statistics.Citations.ToString());
			WriteElement(writer, "Repositories", statistics.Repositories.ToString());
			WriteElement(writer, "Artifacts", statistics.Artifacts.ToString());
			WriteElement(writer, "PersonReferences", statistics.PersonReferences.ToString());
			WriteElement(writer, "FactReferences", statistics.FactReferences.ToString());
			WriteElement(writer, "CitationReferences", statistics.CitationReferences.ToString());
			WriteElement(writer, "NoteReferences", statistics.NoteReferences.ToString());
			WriteElement(writer, "CommentReferences", statistics.CommentReferences.ToString());
			WriteElement(writer, "NumPeopleInTree", statistics.NumPeopleInTree.ToString());
			WriteArtifactErrors(writer, statistics.ArtifactErrors);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The sync timestamps are written as the strings held in Info, without any parsing or
		/// reformatting.
		/// </summary>
		private void WriteInfo(XmlWriter writer, Info info)
		{
			if (info == null) return;
			writer.WriteStartElement("Info");
			WriteElement(writer, "FtmVersion", info.FtmVersion);
			WriteElement(writer, "OS", info.OS);
			WriteElement(writer, "OSVersion", info.OSVersion);
			WriteElement(writer, "LastSyncEndUtc", info.LastSyncEndUtc);
			WriteElement(writer, "LastSyncEndLocal", info.LastSyncEndLocal);
			WriteElement(writer, "CurrentSyncStartUtc", info.CurrentSyncStartUtc);
			WriteElement(writer, "CurrentSyncStartLocal", info.CurrentSyncStartLocal);
			writer.WriteEndElement();
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Left-hand list in details view and virtual mode; its rows come from _amtLviList through
		/// the Tag.
		/// </summary>
		private System.Windows.Forms.ListView lvAMT;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button buttonHelp;
		/// <summary>
		/// Right-hand list, set up like lvAMT, with its rows taken from _ftmLviList.
		/// </summary>
		private System.Windows.Forms.ListView lvFTM;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private FTM.UI.Common.CaptionPanel panelAMT;
		private FTM.UI.Common.CaptionPanel panelFTM;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.LinkLabel linkViewHTML;
		/// <summary>
		/// Set up in InitializeComponent to support cancellation, which the CancelAsync call in
		/// FormClosing relies on; DoWork, ProgressChanged and RunWorkerCompleted are wired to this
		/// form's handlers.
		/// </summary>
		private System.ComponentModel.BackgroundWorker bgWorker;
		private System.Windows.Forms.LinkLabel linkCopyClipboard;
		private System.Windows.Forms.LinkLabel linkViewRawData;

		/// <summary>
		/// Disposes the designer's component container, which holds components such as the help
		/// provider, along with the form itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls, loads their text, layout and the five list groups from resources,
		/// and wires the event handlers. Both list views get the same RetrieveVirtualItem and
		/// SizeChanged handlers. The OK button is both the accept and the cancel button, so Enter
		/// and Esc each close the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncrementalSyncChangeDetailsDialog));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.panelAMT = new FTM.UI.Common.CaptionPanel();
			this.lvAMT = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.lvFTM = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.panelFTM = new FTM.UI.Common.CaptionPanel();
			this.linkCopyClipboard = new System.Windows.Forms.LinkLabel();
			this.linkViewRawData = new System.Windows.Forms.LinkLabel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.linkViewHTML = new System.Windows.Forms.LinkLabel();
			this.bgWorker = new System.ComponentModel.BackgroundWorker();
			this.panelAMT.SuspendLayout();
			this.panelFTM.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.helpProvider.SetHelpKeyword(this.buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.buttonHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonHelp.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.buttonHelp, resources.GetString("buttonHelp.HelpString"));
			this.buttonHelp.Name = "buttonHelp";
			this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.helpProvider.SetHelpKeyword(this.buttonOK, resources.GetString("buttonOK.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.buttonOK, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonOK.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.buttonOK, resources.GetString("buttonOK.HelpString"));
			this.buttonOK.Name = "buttonOK";
			this.helpProvider.SetShowHelp(this.buttonOK, ((bool)(resources.GetObject("buttonOK.ShowHelp"))));
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// helpProvider
			// 
			resources.ApplyResources(this.helpProvider, "helpProvider");
			// 
			// panelAMT
			// 
			resources.ApplyResources(this.panelAMT, "panelAMT");
			this.panelAMT.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
			this.panelAMT.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
			this.panelAMT.BorderRoundedBottom = false;
			this.panelAMT.BorderRoundedTop = true;
			this.panelAMT.CaptionFont = null;
			this.panelAMT.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
			this.panelAMT.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
			this.panelAMT.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
			this.panelAMT.CaptionGradientPaint = false;
			this.panelAMT.CaptionHeight = 27;
			this.panelAMT.CaptionTextWidth = -1;
			this.panelAMT.CaptionVisible = true;
			this.panelAMT.Controls.Add(this.lvAMT);
			this.panelAMT.FixResize = false;
			this.helpProvider.SetHelpKeyword(this.panelAMT, resources.GetString("panelAMT.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.panelAMT, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panelAMT.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.panelAMT, resources.GetString("panelAMT.HelpString"));
			this.panelAMT.Name = "panelAMT";
			this.panelAMT.PanelGradientPaint = false;
			this.helpProvider.SetShowHelp(this.panelAMT, ((bool)(resources.GetObject("panelAMT.ShowHelp"))));
			// 
			// lvAMT
			// 
			resources.ApplyResources(this.lvAMT, "lvAMT");
			this.lvAMT.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2});
			this.lvAMT.ForeColor = System.Drawing.Color.Black;
			this.lvAMT.FullRowSelect = true;
			this.lvAMT.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvAMT.Groups"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvAMT.Groups1"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvAMT.Groups2"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvAMT.Groups3"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvAMT.Groups4")))});
			this.lvAMT.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.helpProvider.SetHelpKeyword(this.lvAMT, resources.GetString("lvAMT.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.lvAMT, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("lvAMT.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.lvAMT, resources.GetString("lvAMT.HelpString"));
			this.lvAMT.HideSelection = false;
			this.lvAMT.Name = "lvAMT";
			this.helpProvider.SetShowHelp(this.lvAMT, ((bool)(resources.GetObject("lvAMT.ShowHelp"))));
			this.lvAMT.ShowItemToolTips = true;
			this.lvAMT.UseCompatibleStateImageBehavior = false;
			this.lvAMT.View = System.Windows.Forms.View.Details;
			this.lvAMT.VirtualMode = true;
			this.lvAMT.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView_RetrieveVirtualItem);
			this.lvAMT.SizeChanged += new System.EventHandler(this.listView_SizeChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// lvFTM
			// 
			resources.ApplyResources(this.lvFTM, "lvFTM");
			this.lvFTM.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader3,
			this.columnHeader4});
			this.lvFTM.ForeColor = System.Drawing.Color.Black;
			this.lvFTM.FullRowSelect = true;
			this.lvFTM.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvFTM.Groups"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvFTM.Groups1"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvFTM.Groups2"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvFTM.Groups3"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lvFTM.Groups4")))});
			this.lvFTM.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.helpProvider.SetHelpKeyword(this.lvFTM, resources.GetString("lvFTM.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.lvFTM, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("lvFTM.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.lvFTM, resources.GetString("lvFTM.HelpString"));
			this.lvFTM.HideSelection = false;
			this.lvFTM.Name = "lvFTM";
			this.helpProvider.SetShowHelp(this.lvFTM, ((bool)(resources.GetObject("lvFTM.ShowHelp"))));
			this.lvFTM.ShowItemToolTips = true;
			this.lvFTM.UseCompatibleStateImageBehavior = false;
			this.lvFTM.View = System.Windows.Forms.View.Details;
			this.lvFTM.VirtualMode = true;
			this.lvFTM.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView_RetrieveVirtualItem);
			this.lvFTM.SizeChanged += new System.EventHandler(this.listView_SizeChanged);
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// panelFTM
			// 
			resources.ApplyResources(this.panelFTM, "panelFTM");
			this.panelFTM.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
			this.panelFTM.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
			this.panelFTM.BorderRoundedBottom = false;
			this.panelFTM.BorderRoundedTop = true;
			this.panelFTM.CaptionFont = null;
			this.panelFTM.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
			this.panelFTM.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
			this.panelFTM.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
			this.panelFTM.CaptionGradientPaint = false;
			this.panelFTM.CaptionHeight = 27;
			this.panelFTM.CaptionTextWidth = -1;
			this.panelFTM.CaptionVisible = true;
			this.panelFTM.Controls.Add(this.lvFTM);
			this.panelFTM.FixResize = false;
			this.helpProvider.SetHelpKeyword(this.panelFTM, resources.GetString("panelFTM.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.panelFTM, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panelFTM.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.panelFTM, resources.GetString("panelFTM.HelpString"));
			this.panelFTM.Name = "panelFTM";
			this.panelFTM.PanelGradientPaint = false;
			this.helpProvider.SetShowHelp(this.panelFTM, ((bool)(resources.GetObject("panelFTM.ShowHelp"))));
			// 
			// linkCopyClipboard
			// 
			resources.ApplyResources(this.linkCopyClipboard, "linkCopyClipboard");
			this.helpProvider.SetHelpKeyword(this.linkCopyClipboard, resources.GetString("linkCopyClipboard.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.linkCopyClipboard, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("linkCopyClipboard.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.linkCopyClipboard, resources.GetString("linkCopyClipboard.HelpString"));
			this.linkCopyClipboard.Name = "linkCopyClipboard";
			this.helpProvider.SetShowHelp(this.linkCopyClipboard, ((bool)(resources.GetObject("linkCopyClipboard.ShowHelp"))));
			this.linkCopyClipboard.TabStop = true;
			this.linkCopyClipboard.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCopyClipboard_LinkClicked);
			// 
			// linkViewRawData
			// 
			resources.ApplyResources(this.linkViewRawData, "linkViewRawData");
			this.helpProvider.SetHelpKeyword(this.linkViewRawData, resources.GetString("linkViewRawData.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.linkViewRawData, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("linkViewRawData.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.linkViewRawData, resources.GetString("linkViewRawData.HelpString"));
			this.linkViewRawData.Name = "linkViewRawData";
			this.helpProvider.SetShowHelp(this.linkViewRawData, ((bool)(resources.GetObject("linkViewRawData.ShowHelp"))));
			this.linkViewRawData.TabStop = true;
			this.linkViewRawData.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewRawData_LinkClicked);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.panelAMT, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.panelFTM, 2, 0);
			this.helpProvider.SetHelpKeyword(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.tableLayoutPanel1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tableLayoutPanel1.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.HelpString"));
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.helpProvider.SetShowHelp(this.tableLayoutPanel1, ((bool)(resources.GetObject("tableLayoutPanel1.ShowHelp"))));
			// 
			// linkViewHTML
			// 
			resources.ApplyResources(this.linkViewHTML, "linkViewHTML");
			this.helpProvider.SetHelpKeyword(this.linkViewHTML, resources.GetString("linkViewHTML.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this.linkViewHTML, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("linkViewHTML.HelpNavigator"))));
			this.helpProvider.SetHelpString(this.linkViewHTML, resources.GetString("linkViewHTML.HelpString"));
			this.linkViewHTML.Name = "linkViewHTML";
			this.helpProvider.SetShowHelp(this.linkViewHTML, ((bool)(resources.GetObject("linkViewHTML.ShowHelp"))));
			this.linkViewHTML.TabStop = true;
			this.linkViewHTML.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewHTML_LinkClicked);
			// 
			// bgWorker
			// 
			this.bgWorker.WorkerReportsProgress = true;
			this.bgWorker.WorkerSupportsCancellation = true;
			this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
			this.bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgWorker_ProgressChanged);
			this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);
			// 
			// IncrementalSyncChangeDetailsDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonOK;
			this.Controls.Add(this.linkViewRawData);
			this.Controls.Add(this.linkCopyClipboard);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.linkViewHTML);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonOK);
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IncrementalSyncChangeDetailsDialog";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IncrementalSyncChangeDetailsDialog_FormClosing);
			this.Load += new System.EventHandler(this.IncrementalSyncChangeDetailsDialog_Load);
			this.panelAMT.ResumeLayout(false);
			this.panelFTM.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
