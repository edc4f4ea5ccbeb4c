/*
 * Lists the packaging task headers that can be moved and moves the selected one to a bin. Search
 * replaces Tasks from the server, resets the Filtered and ReplacementsNeeded flags, and relies on
 * the Tasks setter to keep NoItems in step. Picking a row sets SelectedTask, which raises
 * TaskSelected, and MoveKit then uses that same selection's Task_ID. IsBusy is raised around each
 * request.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models.Authenticate;
using WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.Move;
using WelteNor.Models.Data.API.AlmeviaARS.Views;
using Xamarin.Forms;

namespace WelteNor.ViewModels.PackingContentPages.MoveKit
{
    public class TaskListViewModel : BaseViewModel
    {
        private List<View_Packaging_Task_Header> tasks;
        private View_Packaging_Task_Header selectedTask;
        private bool noItems;
        private bool filtered;
        private bool replacementsNeeded;

        public delegate void ItemSelectedHandler(View_Packaging_Task_Header Task);

        public List<View_Packaging_Task_Header> Tasks
        {
            get { return tasks; }
            set
            {
                SetProperty(ref tasks, value);
                if (value == null || value.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }
            }
        }

        public View_Packaging_Task_Header SelectedTask
        {
            get { return selectedTask; }
            set
            {
                // TaskSelected fires only when the new value is non-null and differs from the
                // previous one, so assigning the same task again does not raise it twice.
                var altered = false;
                if (selectedTask != value) altered = true;
                SetProperty(ref selectedTask, value);
                if (value == null || !altered) return;
                TaskSelected?.Invoke(value);
            }
        }

        public bool NoItems
        {
            get { return noItems; }
            set { SetProperty(ref noItems, value); }
        }

        public bool Filtered
        {
            get { return filtered; }
            set { SetProperty(ref filtered, value); }
        }

        public bool ReplacementsNeeded
        {
            get { return replacementsNeeded; }
            set { SetProperty(ref replacementsNeeded, value); }
        }

        public event ItemSelectedHandler TaskSelected;

        public async Task Search()
        {
            ReplacementsNeeded = false;
            Filtered = false;
            IsBusy = true;
            // Clearing Tasks sets NoItems to true through the setter, so NoItems is put back to
            // false right after while loading.
            Tasks = null;
            NoItems = false;
            var request = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.GetTasksWeCanMove.Request();
            var response = await Task.Run(() => request.Send());
            if (response == null)
            {
                IsBusy = false;
                throw new Exception();
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new Exception();
            }

            try
            {
                // Content that deserializes to null or to an empty list leaves NoItems true;
                // malformed JSON is rethrown as a plain Exception.
                Tasks = JsonConvert.DeserializeObject<List<View_Packaging_Task_Header>>(response.Content);
                if (Tasks == null || Tasks.Count == 0)
                {
                    NoItems = true;
                }
                else
                {
                    NoItems = false;
                }
            }
            catch (Exception)
            {
                IsBusy = false;
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Requires SelectedTask to be set, since its Task_ID goes both in the body and to Send. An
        /// OK response with an empty body is success, and any body text is thrown as
        /// MoveKitException.
        /// </summary>
        public async Task MoveKit(string bin)
        {
            IsBusy = true;
            var username = ((Response) Xamarin.Forms.Application.Current.Properties["loginResponse"]).Username.ToUpper();
            var request0 = new PackagingTaskHeaderMoveRequest
            {
                Task_ID = SelectedTask.Task_ID,
                ToBin = bin
            };
            var request = new WelteNor.Models.Data.API.AlmeviaARS.Endpoints.PackagingTaskHeader.Move.Request(request0);
            var response = await Task.Run(() => request.Send(SelectedTask.Task_ID));
            if (response == null)
            {
                IsBusy = false;
                throw new MoveKitException("No response");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                IsBusy = false;
                throw new MoveKitException("Status code returned was " + response.StatusDescription);
            }

            if (response.Content.Length > 0)
            {
                IsBusy = false;
                throw new MoveKitException(response.Content);
            }

            IsBusy = false;
        }
    }
}
