/*
 * Lists bulk-pull tasks from a view model, opens a child-task page when one is selected and, on
 * coming back, offers to narrow the list to other tasks for the same bulk item. Selecting a task
 * records its bulk item number and task ID. The Appearing handler reruns the search, then uses and
 * clears that item number. The toolbar refresh reruns the search, and any failure to load shows an
 * error and pops the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.ViewModels.WarehouseContentPages.PullBulk;
using WelteNor.Views.SharedPages.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelteNor.Views.WarehouseContentPages.PullBulk
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskListPage : ContentPage
	{
		TaskListViewModel vm;

		/// <summary>
		/// When false, the next Appearing skips the search and sets this back to true.
		/// </summary>
		bool searchWhenAppearing = true;
		/// <summary>
		/// Set only when the selected task has exactly one child in the LCFGRM or LCFGRMILG posting
		/// groups, otherwise null.
		/// </summary>
		string bulkItemNo;
		string lastTaskSelected;

		public TaskListPage()
		{
			InitializeComponent();
			BackgroundImageSource = "Abstract_black_background_1920x1080.jpg";

			vm = new TaskListViewModel();
			BindingContext = vm;
			vm.TaskSelected += Vm_TaskSelected;
			Appearing += ItemListPage_Appearing;

			ReprintTaskSheetButton.Title = "Task Sheet";
			ReprintTaskSheetButton.FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
			ReprintTaskSheetButton.FontSize = "18";
			ReprintTaskSheetButton.Value = "\uf02f";
			ReprintTaskSheetButton.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(async () => await ReprintTaskSheetAsync(ReprintTaskSheetButton))
			});
		}

		private async Task ReprintTaskSheetAsync(ContentView contentView)
		{
			await Helper.VibrateButtonClick(contentView);
			await Navigation.PushAsync(new ReprintTaskSheetListPage());
		}

		private async void ItemListPage_Appearing(object sender, EventArgs e)
		{
			try
			{
				if (searchWhenAppearing)
				{
					await vm.Search();

					if (bulkItemNo != null && bulkItemNo.Length > 0)
					{
						var itemToCheck = bulkItemNo;
						// Cleared before prompting, so each selection triggers the check on one
						// Appearing only.
						bulkItemNo = null;

						// Keeps tasks other than the last one selected that have exactly one
						// qualifying child and exactly one child with the same item number, so a
						// task with two LCFGRM children is excluded.
						var otherTasksWithSameBulk = vm.Tasks
							.Where(t => t.TaskID != lastTaskSelected &&
								t.ChildTasks.Where(c => c.InvPostingGroup == "LCFGRM" || c.InvPostingGroup == "LCFGRMILG").Count() == 1 &&
								t.ChildTasks.Where(c => c.ItemNo == itemToCheck).Count() == 1).ToList();

						if (otherTasksWithSameBulk.Count > 0)
						{
							var yes = await DisplayAlert("THERE ARE OTHER TASKS FOR SAME BULK", "Do you want to pull them now?", "YES", "NO");

							if (yes)
							{
								// The filtered list replaces the searched one only if the user
								// answers YES.
								vm.Tasks = otherTasksWithSameBulk;
								vm.Filtered = true;
							}
						}
					}
				}
				else
				{
					searchWhenAppearing = true;
				}
			}
			catch (Exception)
			{
				// Failures in the search or in the filtering both end here and leave the page.
				await DisplayAlert("ERROR", "Could not load task list", "OK");
				await Navigation.PopAsync();
			}
		}

		private async void Vm_TaskSelected(RALRENOR_Daily_Production_Schedule task)
		{
			var childVm = new BulkChildTasksViewModel(task);
			var page = new BulkChildTasksPage(childVm);

			var childTasksSelected = task.ChildTasks.Where(c => c.InvPostingGroup == "LCFGRM" || c.InvPostingGroup == "LCFGRMILG");

			if (childTasksSelected.Count() == 1)
			{
				this.bulkItemNo = childTasksSelected.First().ItemNo;
				lastTaskSelected = task.TaskID;
			}
			else
			{
				this.bulkItemNo = null;
			}

			await Navigation.PushAsync(page);
			vm.SelectedTask = null;
		}

		private async void RefreshToolbarItem_Clicked(object sender, EventArgs e)
		{
			try
			{
				await vm.Search();
			}
			catch (Exception)
			{
				await DisplayAlert("ERROR", "Could not load task list", "OK");
				await Navigation.PopAsync();
			}
		}
	}
}
