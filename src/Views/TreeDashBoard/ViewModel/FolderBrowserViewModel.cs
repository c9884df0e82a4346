using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel
{
	/// <summary>
	/// Provider view of folder browser
	/// </summary>
	public class FolderBrowserViewModel : ViewModelBase
	{
		private string _selectedPath;

		/// <summary>
		/// Gets or sets path of folder to browse
		/// </summary>
		public string SelectedPath
		{
			get { return _selectedPath; }
			set
			{
				_selectedPath = value;
				RaisePropertyChanged(nameof(SelectedPath));
			}
		}

		private RelayCommand _browseTree;

		/// <summary>
		/// Gets the browse command
		/// </summary>
		public RelayCommand BrowseTree => _browseTree ?? (_browseTree = new RelayCommand(BrowseTreeExecuted, CanBrowseTree));

		private static bool CanBrowseTree()
		{
			return true;
		}

		private void BrowseTreeExecuted()
		{
			// Starts the dialog at the current path so the user continues from the last chosen
			// folder.
			var dlg = new FolderBrowserDialog { SelectedPath = SelectedPath };

			// Reopens the dialog if storing the chosen path throws; returns after the first stored
			// path or when the user cancels.
			while (dlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					SelectedPath = dlg.SelectedPath;
				}
				catch
				{
					continue;
				}
				return;
			}
		}
	}
}
