/*
 * Collects tasks one scan at a time into the observable Tasks list and removes them once the view
 * confirms. Search sends SearchText and adds only the first returned task. When it cannot add a
 * task, it raises TaskAlreadyInList or TaskNotFound instead. Deleting takes two steps:
 * DeleteTaskCommand raises DeletingTask, and the view then calls DeleteConfirmed, which removes
 * the entry and raises DataRefreshed.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.RalrenorDailyProductionSchedule.KittingTask;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    public class MultiTaskViewModel : BaseViewModel
    {
        public delegate void DeletingTaskAction(RALRENOR_Daily_Production_Schedule task);
        public event DeletingTaskAction DeletingTask;
        public delegate void DeletingTaskFailedAction(RALRENOR_Daily_Production_Schedule task);
        public event DeletingTaskFailedAction DeletingTaskFailed;
        public delegate void DataRefreshedAction();
        public event DataRefreshedAction DataRefreshed;
        public delegate void TaskNotFoundAction(string taskID);
        public event TaskNotFoundAction TaskNotFound;
        public delegate void TaskAlreadyInListAction(string taskID);
        public event TaskAlreadyInListAction TaskAlreadyInList;

        string spinnerText;
        public string SpinnerText { get => spinnerText; set => SetProperty(ref spinnerText, value); }

        string searchText = "";
        public string SearchText { get => searchText; set => SetProperty(ref searchText, value); }

        public string CameraIcon => "\uf030";

        public ObservableCollection<RALRENOR_Daily_Production_Schedule> Tasks { get; set; }

        public Command DeleteTaskCommand { get; private set; }
        /// <summary>
        /// Only raises DeletingTask; the task is removed later through DeleteConfirmed. Exceptions
        /// thrown by handlers are caught and dropped.
        /// </summary>
        void Delete(RALRENOR_Daily_Production_Schedule task)
        {
            try
            {
                DeletingTask?.Invoke(task);
            }
            catch (Exception)
            {

            }
        }
        public Command RefreshCommand { get; private set; }

        public void DeleteConfirmed(RALRENOR_Daily_Production_Schedule task)
        {
            try
            {
                // If removing fails, DeletingTaskFailed is raised with the same task instead of
                // DataRefreshed.
                Tasks.Remove(task);
                DataRefreshed?.Invoke();
            }
            catch (Exception)
            {
                DeletingTaskFailed?.Invoke(task);
            }
        }

        public MultiTaskViewModel()
        {
            DeleteTaskCommand = new Command((object param) => Delete((RALRENOR_Daily_Production_Schedule)param));
            Tasks = new ObservableCollection<RALRENOR_Daily_Production_Schedule>();            
        }

        public async Task Search()
        {
            IsBusy = true;

            var req = new Request(SearchText);
            // The box is cleared before the request is sent, so the next scan starts empty
            // whatever the outcome.
            SearchText = "";
            var response = await Task.Run(() => req.Send());

            // A null or non-OK response returns before the try, so neither DataRefreshed nor a
            // not-found event fires.
            if (response == null)
            {
                IsBusy = false;
                return;
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                return;
            }

            try
            {
                List<RALRENOR_Daily_Production_Schedule> tasks = JsonConvert.DeserializeObject<List<RALRENOR_Daily_Production_Schedule>>(response.Content);

                // A null or empty result counts as not found, and any task after the first is
                // ignored.
                if ((tasks != null) && (tasks.Count() > 0))
                {
                    // Duplicates are matched on the TaskID of the first result. The early return
                    // still runs the finally, so DataRefreshed is raised.
                    if (Tasks.Any(t => t.TaskID == tasks.First().TaskID))
                    {
                        TaskAlreadyInList?.Invoke(req.TaskID);
                        return;
                    }

                    Tasks.Add(tasks.First());
                }
                else
                    TaskNotFound?.Invoke(req.TaskID);
            }
            catch (Exception e)
            {

            }
            finally
            {
                // Parse errors are dropped by the empty catch. Every path through the try ends
                // here, with IsBusy cleared and DataRefreshed raised.
                IsBusy = false;
                DataRefreshed?.Invoke();
            }
        }
    }
}
