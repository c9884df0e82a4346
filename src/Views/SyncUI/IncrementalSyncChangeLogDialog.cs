/*
 * Shows a summary of pending sync changes from the AMT-side and FTM-side change sets, one ListView
 * group per side with added, merged and deleted counts for each kind of record, before the sync
 * goes on. On load, GetProjectCounts hands each side's people, media, repositories, sources and
 * citations to a per-kind counter; media, repositories and sources all go through
 * SetOperationCounts, while people and citations have their own rules. An optional 60-second
 * countdown presses Continue when it runs out, unless the user stops it. The Details button fills
 * in display names for deleted FTM-side items, then publishes both change sets through the event
 * broker for a detailed change log view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Services;
using FTM.Shared;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.Sync.Shared;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Newtonsoft.Json.Linq;
using Citation = FTM.Sync.Data.Citation;

namespace FTM.UI.PlanModule.Views.SyncUI
{
	public partial class IncrementalSyncChangeLogDialog : Form
	{
		/// <summary>
		/// Published to global scope. The tuple holds, in order: AMT tree name, AMT changes, FTM
		/// tree name, FTM changes and the tree invitees, all as given to the constructor.
		/// </summary>
		[EventPublication("Publish_SyncChangeLog", PublicationScope.Global)]
		public event EventHandler<FTM.Shared.EventArgs<Tuple<string, Project, string, Project, Dictionary<Guid, TreeInvitee>>>> Publish_SyncChangeLog;

		private DataManager _dm;
		private SyncManager _syncManager;

		private string _amtTreeName;
		private Project _amtChanges;
		private Project _ftmChanges;
		private string _ftmTreeName;
		private Dictionary<Guid, TreeInvitee> _treeInvitees;

		/// <summary>
		/// People in the FTM changes whose operation is Delete. It stays null when the FTM changes
		/// have no people, and it must be built before any people are counted, because the AMT-side
		/// people count reads it.
		/// </summary>
		private IList<Person> _ftmDeletedPersons;

		private string _formatSyncTimer = GlobalStrings.SyncWillContinueInSeconds;
		/// <summary>
		/// Seconds left in the countdown. Load and the Details handler set it to 60, and each timer
		/// tick takes one off.
		/// </summary>
		private int _syncTimeRemaining;

		/// <summary>
		/// Never changed here. It is passed to Utils.SyncPersonHasChanges so relationship changes
		/// count as person changes.
		/// </summary>
		private bool _includeRelationships = true;

		public IncrementalSyncChangeLogDialog(DataManager dm, string amtTreeName, Project amtChanges, string ftmTreeName, Project ftmChanges, Dictionary<Guid, TreeInvitee> treeInvitees, SyncManager syncManager)
		{
            InitializeComponent();

            _dm = dm;
            _syncManager = syncManager;

            _amtChanges = amtChanges;
            _amtTreeName = amtTreeName;

            _ftmChanges = ftmChanges;
            _ftmTreeName = ftmTreeName;
            _treeInvitees = treeInvitees;

            // The checkbox means the opposite of the setting: checked means stop showing this log.
            // FormClosing writes it back inverted.
            chkShowChangeLog.Checked = !Settings.Default.SyncShowChangeLog;

            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
		}

		private void IncrementalSyncInfoDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Runs however the dialog closes, so the choice is saved on Continue, Cancel, the
			// close box and an automatic continue alike.
			Settings.Default.SyncShowChangeLog = !chkShowChangeLog.Checked;
			Settings.Default.TrySave();
		}

		private void IncrementalSyncInfoDialog_Load(object sender, EventArgs e)
		{
			// The buttons stay disabled until the rows are built, so Continue cannot be pressed on
			// a half-filled list.
			buttonPanel.Enabled = false;
			Cursor = Cursors.WaitCursor;

			List<ListViewItem> listToAdd = new List<ListViewItem>();
			// Must run before the GetProjectCounts calls: the AMT-side people count uses this list
			// to decide whether a merged person with no Id counts as added.
			if (_ftmChanges?.People?.Count > 0)
				_ftmDeletedPersons = _ftmChanges.People.Where(p => p?.Operation == OperationType.Delete).ToList();

			GetProjectCounts(listToAdd, _amtChanges, "ATM-Changes", string.Format(GlobalStrings.ChangesFromAncestry, _amtTreeName), true);
			GetProjectCounts(listToAdd, _ftmChanges, "FTM-Changes", string.Format(GlobalStrings.ChangesFromFTM, _ftmTreeName), false);

			foreach (ListViewItem lvi in listToAdd)
			{
				// SubItems[3] is the deleted-count column. Rows with nothing deleted stay in the
				// default style.
				if (string.IsNullOrEmpty(lvi?.SubItems[3]?.Text) || lvi.SubItems[3].Text.Equals("0"))
					continue;

				// Without this, the ListView draws every subitem in the row's style and ignores
				// the font and colour set below.
				lvi.UseItemStyleForSubItems = false;
				Font fnt = lvi.SubItems[3].Font;
				lvi.SubItems[3].Font = new Font(fnt, FontStyle.Bold);
				lvi.SubItems[3].ForeColor = Color.Red;
			}
			lstSyncInfo.Items.AddRange(listToAdd.ToArray());

			buttonPanel.Enabled = true;

			// With no rows at all, the notice label replaces the list and the Details button is
			// hidden.
			lblNoChanges.Visible = (0 == listToAdd.Count);
			lstSyncInfo.Visible = 0 < listToAdd.Count;
			buttonDetails.Visible = 0 < listToAdd.Count;

			Cursor = Cursors.Default;

			// When the setting is off, the countdown label and its stop link are hidden.
			// lnkStopTimer_Click reads that hidden state and does not restart the timer.
			if (Settings.Default.SyncTimerSwitch)
			{
				_syncTimeRemaining = 60;
				timer.Start();
			}
			else
			{
				lblCancelTimer.Visible = false;
				lnkStopTimer.Visible = false;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// F1 opens help whatever the base class returns, and the key is then reported as
			// handled. As with the Help button, this also stops the countdown.
			bool result = base.ProcessCmdKey(ref msg, keyData);

			if (keyData == Keys.F1)
			{
				this.buttonHelp_Click(null, null);
				result = true;
			}

			return result;
		}

		/// <summary>
		/// A null change set adds no group and no rows. A group is added even when none of the
		/// counters below produces a row, and private repositories and sources are dropped before
		/// counting.
		/// </summary>
		private void GetProjectCounts(List<ListViewItem> lviList, Project changes, string lgvKey, string lvgText, bool isATMChanges)
		{
			if (null == changes)
				return;

			ListViewGroup lvg = lstSyncInfo.Groups.Add(lgvKey, lvgText);

            SetPeopleOperationCounts(lviList, lvg, changes.People, GlobalStrings.SyncChangeLogPeople, changes);
            SetMediaOperationCounts(lviList, lvg, changes.Artifacts, GlobalStrings.SyncChangeLogMedia);
            SetRepositoryOperationCounts(lviList, lvg, changes.Repositories.Where(repo => !repo.IsPrivate).ToList(), GlobalStrings.SyncChangeLogRepositories);
			SetSourceOperationCounts(lviList, lvg, changes.Sources.Where(source => !source.IsPrivate).ToList(), GlobalStrings.SyncChangeLogSources);
			SetCitationOperationCounts(lviList, lvg, changes.People, GlobalStrings.SyncChangeLogCitations);
		}

        /// <summary>
        /// Only people that are not marked IgnoreInChangeLog and that Utils.SyncPersonHasChanges
        /// reports as changed are counted. A row is added only when at least one count is above
        /// zero.
        /// </summary>
        private void SetPeopleOperationCounts(List<ListViewItem> lviList, ListViewGroup lvg, List<Person> listIn, string lviText, Project changes)
        {
            int added = 0, merged = 0, deleted = 0;

            if (null != listIn)
            {
                foreach (Person person in listIn)
                {
                    if (person.IgnoreInChangeLog || !Utils.SyncPersonHasChanges(person, _includeRelationships, changes, _syncManager.IsRelationshipChanged))
                        continue;

					if (person.Operation.Equals(OperationType.Add))
					{
						added++;
					}

					if (person.Operation.Equals(OperationType.Merge))
					{
						// A merge with no Id counts as added on the FTM side. On the AMT side it
						// counts as added only if the same person is in the FTM delete list;
						// otherwise it is not counted at all.
						if (String.IsNullOrEmpty(person.Id))
						{
							if (!changes.FromAmt || (_ftmDeletedPersons?.Contains(person) ?? false))
								added++;
						}
						else
						{
							merged++;
						}
					}

					if (person.Operation.Equals(OperationType.Delete))
						deleted++;
				}
            }

            if (0 < added || 0 < merged || 0 < deleted)
            {
                ListViewItem lvi = new ListViewItem(lviText);
                lvi.SubItems.Add(added.ToString());
                lvi.SubItems.Add(merged.ToString());
                lvi.SubItems.Add(deleted.ToString());
                lvi.Group = lvg;

                lviList.Add(lvi);
            }
        }

		private void SetMediaOperationCounts(List<ListViewItem> lviList, ListViewGroup lvg, List<Artifact> listIn, string lviText)
		{
            // Copies the typed list into an IList of Identity for the shared counter. listIn must
            // not be null, since the List constructor throws on a null collection.
            IList<Identity> check = new List<Identity>(listIn);
			SetOperationCounts(lviList, lvg, check, lviText);
		}

		private void SetRepositoryOperationCounts(List<ListViewItem> lviList, ListViewGroup lvg, List<Repository> listIn, string lviText)
		{
            IList<Identity> check = new List<Identity>(listIn);
			SetOperationCounts(lviList, lvg, check, lviText);
		}

		private void SetSourceOperationCounts(List<ListViewItem> lviList, ListViewGroup lvg, List<Source> listIn, string lviText)
		{
            IList<Identity> check = new List<Identity>(listIn);
			SetOperationCounts(lviList, lvg, check, lviText);
		}

		/// <summary>
		/// Citations are counted as distinct IDs, not occurrences, so one citation seen under
		/// several people is counted once per list. People whose operation is not Add, Merge or
		/// Delete are skipped, along with all their citations.
		/// </summary>
		private void SetCitationOperationCounts(List<ListViewItem> lviList, ListViewGroup lvg, List<Person> listIn, string lviText)
		{
			List<string> add = new List<string>();
			List<string> merge = new List<string>();
			List<string> delete = new List<string>();

			if (null != listIn)
			{
				foreach (Person person in listIn)
				{
					if (!person.Operation.Equals(OperationType.Add) && !person.Operation.Equals(OperationType.Merge) && !person.Operation.Equals(OperationType.Delete))
						continue;

                    // We need to determine if a citation is being added or merged by examining the following table:
                    // If AmtId has value:  Id has value  Operation  Meaning
                    //         no               no       Add        Citation added from AMT (to be shown as ADD)
                    //         no               yes      Merge      N/A - not applicable
                    //         yes              no       Add        Citation added from FTM (to be shown as ADD)
                    //         yes              yes      Merge      Citation merged from AMT and FTM (to be shown as MERGE)
                    foreach (Citation citation in person.Citations)
                    {
                        if (citation.IsPrivate)
                            continue;

						if (!citation.Operation.Equals(OperationType.Add) &&
							!citation.Operation.Equals(OperationType.Merge) &&
							!citation.Operation.Equals(OperationType.Delete))
							continue;

						OperationType operation = citation.Operation;
						string citationId = string.Empty;
						if (!String.IsNullOrEmpty(citation.Id))
						{
							// Only the part before the first underscore is used as the key. For
							// example, Ids "c7_1" and "c7_2" both count as "c7".
							citationId = citation.Id.Split('_')[0];
						}
						else
						{
							// With no Id the key falls back to AmtId, and a Merge is shown as Add.
							// For example, Id empty, AmtId "a9", Merge gives an Add keyed "a9".
							if (operation.Equals(OperationType.Merge))
								operation = OperationType.Add;
							citationId = citation.AmtId;
						}

						if (operation.Equals(OperationType.Add) && !add.Contains(citationId))
						{
							// A citation marked Add that has both AmtId and Id is counted as
							// merged. For example, Id "c7_1", AmtId "a9", Add goes into the merge
							// list keyed "c7".
							if (!String.IsNullOrEmpty(citation.AmtId) && !String.IsNullOrEmpty(citation.Id))
							{
								operation = OperationType.Merge;
							}
							else if (!merge.Contains(citationId))
							{
								add.Add(citationId);
							}
						}

						if (operation.Equals(OperationType.Merge) && !merge.Contains(citationId))
						{
							// Moving a key into merge takes it out of add, so an ID counted first
							// as added and later as merged is counted only as merged.
							if (add.Contains(citationId))
								add.Remove(citationId);
							merge.Add(citationId);
						}

						if (operation.Equals(OperationType.Delete) && !delete.Contains(citationId))
						{
							delete.Add(citationId);
						}
					}

					// A changed citation reference on any of the person's media counts its
					// citation as merged. The citation is found by Id or AmtId, and the key is its
					// Id, or AmtId when Id is empty. Private citations are skipped.
					foreach (var artifactRef in person.Artifacts)
					{
						foreach (var points in artifactRef.CitationReferences)
						{
							if (!points.Operation.Equals(OperationType.Add) &&
								!points.Operation.Equals(OperationType.Merge) &&
								!points.Operation.Equals(OperationType.Delete))
								continue;

							foreach (Citation citation in person.Citations)
							{
								if (citation.IsPrivate)
									continue;

								if (points.CitationId == citation.Id || points.CitationId == citation.AmtId)
								{
									var citationId = string.IsNullOrEmpty(citation.Id) ? citation.AmtId : citation.Id;

									if (!merge.Contains(citationId))
									{
										merge.Add(citationId);
									}
									break;
								}
							}
						}
					}
				}
			}

			if (0 < add.Count || 0 < merge.Count || 0 < delete.Count)
			{
				ListViewItem lvi = new ListViewItem(lviText);
				lvi.SubItems.Add(add.Count.ToString());
				lvi.SubItems.Add(merge.Count.ToString());
				lvi.SubItems.Add(delete.Count.ToString());

				lvi.Group = lvg;

				lviList.Add(lvi);
			}
		}

		/// <summary>
		/// A Merge whose ClientId is empty counts as added. For example, Add, Merge with empty
		/// ClientId, Merge with ClientId "x" and Delete give 2 added, 1 merged, 1 deleted. When all
		/// three counts are zero, no row is added.
		/// </summary>
		private void SetOperationCounts(List<ListViewItem> lviList, ListViewGroup lvg, IList<Identity> list, string lviText)
		{
			int added = 0, merged = 0, deleted = 0;

			if (null != list)
			{
				foreach (Identity identity in list)
				{
					if (identity.Operation.Equals(OperationType.Add))
					{
						added++;
					}

					if (identity.Operation.Equals(OperationType.Merge))
					{
						if (String.IsNullOrEmpty(identity.ClientId))
						{
							added++;
						}
						else
						{
							merged++;
						}
					}

					if (identity.Operation.Equals(OperationType.Delete))
					{
						deleted++;
					}
				}
			}

			if (0 < added || 0 < merged || 0 < deleted)
			{
				ListViewItem lvi = new ListViewItem(lviText);
				lvi.SubItems.Add(added.ToString());
				lvi.SubItems.Add(merged.ToString());
				lvi.SubItems.Add(deleted.ToString());

				lvi.Group = lvg;

				lviList.Add(lvi);
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Counting from 60, the label shows 59 after the first tick. On the 60th tick the
			// count reaches 0 and Continue is clicked, which closes the dialog with OK.
			_syncTimeRemaining--;
			if (0 < _syncTimeRemaining)
			{
				lblCancelTimer.Text = string.Format(_formatSyncTimer, _syncTimeRemaining);
			}
			else
			{
				buttonContinue.PerformClick();
			}
		}

		private void lnkStopTimer_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Hiding the link also keeps later Details clicks from restarting the countdown.
			timer.Stop();
			lblCancelTimer.Visible = false;
			lnkStopTimer.Visible = false;
		}

		/// <summary>
		/// Fills in display text for deleted items that came with none: facts, citations and names
		/// for people that have an AmtId, plus source titles, repository names and media names.
		/// Most values come from JSON or titles returned by DbDeletedManager. Names for deleted
		/// people that are still missing are then looked up in a batch through the sync manager.
		/// </summary>
		async private Task LoadDeletedItemsNamesFromAncestry(Project changes)
		{
			// Created only when a name fact needs parsing. Parse failures are ignored, and a null
			// result skips the fact.
			var name_authority = new Lazy<NameAuthority>(() =>
			{
				var authority = new NameAuthority();

				authority.ParseFailure += (sender, args) =>
				{
				};

				return authority;
			});

			if (changes == null || changes.People == null)
				return;
			List<string> amtIds = null;
			foreach (Person person in changes.People)
			{
				if (!string.IsNullOrEmpty(person.AmtId))
				{
					foreach(Fact fact in person.Facts)
					{
						// Only deleted facts with no value, no date and no place value are filled
						// in. Facts that already carry any detail are left alone.
						if (fact.Operation == OperationType.Delete && string.IsNullOrEmpty(fact.Value) && string.IsNullOrEmpty(fact.DateValue) && string.IsNullOrEmpty(fact.Place?.Value))
						{
							FactComposite fc = new FactComposite();
							if (fc.ParseFact(fact.Id))
							{
								string js = _dm.NextDB.DbDeletedManager.GetTitleFromDeletedItem(fc.Id, NextDbUtil.TableID.FACT);
								if (!String.IsNullOrEmpty(js))
								{
									try
									{
										// If parsing or conversion throws, the exception is
										// swallowed, and the fact keeps whatever fields were
										// already set.
										dynamic obj = JObject.Parse(js);
										int type = obj.FactTypeId;
										string des = obj.FactTypeName;
										string date = obj.Date;
										string geo = obj.PlaceID;
										string value = obj.Text;
										if (type == 48)
										{
											if (string.IsNullOrEmpty(value))
											{
												continue;
											}
											fact.Token = FactTokenName.SEX;
											// The 48 branch writes a SEX token: "0" becomes M, "1"
											// becomes F, and anything else becomes U.
											fact.Value = value == "0" ? "M" : value == "1" ? "F" : "U";
										}
										else if (type == 1)
										{
											if (string.IsNullOrEmpty(value))
											{
												continue;
											}

											// The 1 branch parses the stored text into a NAME
											// token with given, family and suffix parts.
											IPersonName personName = name_authority.Value.ParseName(value);

											if (personName == null)
											{
												continue;
											}

											fact.Token = FactTokenName.NAME;
											fact.Value = personName.ToString();
											fact.Given = personName.GivenName;
											fact.Family = personName.FamilyName;
											fact.Suffix = personName.NameSuffix;
										}
										else
										{
											// Other type IDs are mapped to a token, and the stored
											// type name is kept only when the token is OTHER.
											fact.Token = SyncTransforms.Default.GetFactTokenName((FactTypeID)type);

											if (fact.Token == FactTokenName.OTHER)
												fact.Type = des;

											uint dates;
											// The date is used only if it parses as an unsigned
											// integer. If the created date is null, its Value is
											// null and its Year, Month and Day are 0.
											if (uint.TryParse(date, out dates))
											{
												var f_date = MyFamily.Shared.Date.CreateInstance(dates);
												fact.Date = new FTM.Sync.Data.Date { Value = f_date?.ToString(), Year = f_date?.Year ?? 0, Month = f_date?.Month ?? 0, Day = f_date?.Day ?? 0 };
											}

											if (!string.IsNullOrEmpty(geo))
											{
												var f_place = new MyFamily.Shared.Place(geo.DecodePlaceName());
												fact.Place = new FTM.Sync.Data.Place { Value = f_place.ToString(), City = f_place.Name.Geo3, County = f_place.Name.Geo2, State = f_place.Name.Geo1, Country = f_place.Name.Country };
											}

											if (!string.IsNullOrEmpty(value))
											{
												fact.Value = value;
											}
										}
									}
									catch { }
								}
							}
						}
					}

					foreach(Citation citation in person.Citations)
					{
						if (citation.Operation == OperationType.Delete && string.IsNullOrEmpty(citation.Page) && string.IsNullOrEmpty(citation.Text))
						{
							CitationComposite cc = new CitationComposite();
							if (cc.ParseCitation(citation.Id))
							{
								string js = _dm.NextDB.DbDeletedManager.GetTitleFromDeletedItem(cc.Id, NextDbUtil.TableID.CITATION);
								if (!String.IsNullOrEmpty(js))
								{
									try
									{
										dynamic obj = JObject.Parse(js);
										citation.Page = obj.Page;
										citation.Text = obj.Text;
									}
									catch
									{
										// If the stored JSON cannot be read, both fields become
										// empty strings rather than staying null.
										citation.Page = string.Empty;
										citation.Text = string.Empty;
									}
								}
							}
						}
					}

					if (person.Operation == OperationType.Delete && string.IsNullOrEmpty(person.AmtName))
					{
						person.AmtName = _dm.NextDB.DbDeletedManager.GetTitleFromDeletedItem(person.Id, NextDbUtil.TableID.PERSON);
						if (string.IsNullOrEmpty(person.AmtName))
						{
							// Deleted people whose name could not be found locally are collected
							// here for one batch lookup after the loop.
							if (amtIds == null)
								amtIds = new List<string>();
							amtIds.Add(person.AmtId);
						}
					}
				}
			}

			if (changes.Sources?.Count > 0)
			{
				foreach (Source source in changes.Sources)
				{
					if (source.Operation == OperationType.Delete && string.IsNullOrEmpty(source.Title))
					{
						source.Title = _dm.NextDB.DbDeletedManager.GetTitleFromDeletedItem(source.Id, NextDbUtil.TableID.SOURCE);
					}
				}
			}

			if (changes.Repositories?.Count > 0)
			{
				foreach (Repository repository in changes.Repositories)
				{
					if (repository.Operation == OperationType.Delete && string.IsNullOrEmpty(repository.Name))
					{
						repository.Name = _dm.NextDB.DbDeletedManager.GetTitleFromDeletedItem(repository.Id, NextDbUtil.TableID.REPOSITORY);
					}
				}
			}

			if (changes.Artifacts?.Count > 0)
			{
				foreach (Artifact artifact in changes.Artifacts)
				{
					if (artifact.Operation == OperationType.Delete && string.IsNullOrEmpty(artifact.Name))
					{
						// Uses ClientId as the lookup key when Id is null.
						var js = _dm.NextDB.DbDeletedManager.GetTitleFromDeletedItem(artifact.Id ?? artifact.ClientId, NextDbUtil.TableID.MEDIAOBJECT);
						if (!String.IsNullOrEmpty(js))
						{
							try
							{
								// Backslashes become forward slashes before parsing, since in JSON
								// a backslash starts an escape sequence and a raw Windows path
								// could fail to parse. The caption wins over the file name, and on
								// a parse error the name is set to an empty string.
								dynamic obj = JObject.Parse(js.Replace('\\', '/'));
								string filename = obj.FileName;
                                try
                                {
                                    // Strips the folder and extension from the file name. If that
                                    // throws, the unstripped name is kept.
                                    filename = Path.GetFileNameWithoutExtension(filename);
                                }
                                catch { }
                                string caption = obj.Caption;
                                artifact.Name = string.IsNullOrEmpty(caption) ? filename : caption;
							}
							catch
							{
								artifact.Name = string.Empty;
							}
						}
					}
				}
            }

            var ftm_state = _syncManager.GetCurrentState();
            IDictionary<string, string> targets = null;
            // The remote name lookup runs on a thread-pool thread, so the UI thread is not blocked
            // while it waits.
            if (amtIds != null)
				targets = await Task.Run(() =>
				{
					return _syncManager.GetTreePeopleNames(ftm_state.TreeId, amtIds);
				});
            if (targets != null && targets.Count > 0)
            {
                // Only people with operation Delete whose AmtId is a key in the result get the
                // returned name.
                foreach (Person person in changes.People)
                {
                    if (person.Operation == OperationType.Delete)
                    {
						if (targets != null && targets.Count != 0 && targets.ContainsKey(person.AmtId))
						{
							person.AmtName = targets[person.AmtId];
						}
                    }
                }
            }
        }

		/// <summary>
		/// Wired to the Details button's Click event. It pauses the countdown while the detailed
		/// log is shown and restarts it afterwards.
		/// </summary>
		async private void lnkStopTimer_Click(object sender, EventArgs e)
		{
			timer.Stop();
			if (Publish_SyncChangeLog != null)
			{
				// Names are loaded only once for each FTM change set. A null change set is treated
				// as already loaded. If loading throws, the flag stays false, so the next Details
				// click tries again.
				if (!(_ftmChanges?.AmtNamesLoaded ?? true))
				{
					// Disabling the form keeps the user from clicking again or continuing while
					// the awaited load runs.
					this.Enabled = false;
					try
					{
						await LoadDeletedItemsNamesFromAncestry(_ftmChanges);
						_ftmChanges.AmtNamesLoaded = true;
					}
					catch (Exception) { }
					finally
					{
						this.Enabled = true;
					}
				}

				// Raised only when something has subscribed. The countdown restart below runs
				// either way.
				Publish_SyncChangeLog(this, new FTM.Shared.EventArgs<Tuple<string, Project, string, Project, Dictionary<Guid, TreeInvitee>>>(Tuple.Create(_amtTreeName, _amtChanges, _ftmTreeName, _ftmChanges, _treeInvitees)));
			}

			// If the timer is visible, then reset and restart the timer.
			if (lnkStopTimer.Visible)
			{
				_syncTimeRemaining = 60;
				// Refreshes the label right away instead of leaving the old value shown until the
				// next tick.
				lblCancelTimer.Text = string.Format(GlobalStrings.SyncWillContinueInSeconds, _syncTimeRemaining);
				timer.Start();
			}
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Uses the help file path set in the constructor, and the navigator and keyword that
			// InitializeComponent reads from resources for the form.
			FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
			// Opening help cancels the countdown for good by hiding its link, the same way the
			// stop link does.
			timer.Stop();

			lblCancelTimer.Visible = false;
			lnkStopTimer.Visible = false;
		}
	}
}
