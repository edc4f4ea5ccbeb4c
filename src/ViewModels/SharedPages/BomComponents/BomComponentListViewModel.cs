/*
 * Loads the bill-of-materials components of one parent item from a REST endpoint and exposes them
 * for a list page to bind to. Either the constructor is given a ready list, or it is given a
 * parent item number and Search fetches and deserializes the list. The Components setter keeps
 * NoItems in step with the list, and setting SelectedComponent raises ItemSelected so the page can
 * react to a tap. IsBusy is raised for the length of Search and cleared on every exit path.
 */
#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Models.Data.API.Navision.SelvaRen.Items.BomComponents;

#endregion

namespace WelteNor.ViewModels.SharedPages.BomComponents
{
    public class BomComponentListViewModel : BaseViewModel
    {
        public delegate void ItemSelectedHandler(BOM_Component Component);

        private string parentItemNo;

        private List<BOM_Component> components;

        private BOM_Component selectedComponent;

        private bool noItems;

        public string ParentItemNo
        {
            set => SetProperty(ref parentItemNo, value);
            get => parentItemNo;
        }

        public List<BOM_Component> Components
        {
            set
            {
                SetProperty(ref components, value);

                // A null list counts as empty, so NoItems is true both before a search returns
                // anything and after one returns zero rows.
                if (value == null || value.Count == 0)
                    NoItems = true;
                else
                    NoItems = false;
            }
            get => components;
        }

        public BOM_Component SelectedComponent
        {
            set
            {
                SetProperty(ref selectedComponent, value);

                // Clearing the selection, for example to reset a list view, updates the binding
                // but raises no ItemSelected.
                if (value == null) return;

                ItemSelected?.Invoke(value);
            }
            get => selectedComponent;
        }

        public bool NoItems
        {
            set => SetProperty(ref noItems, value);
            get => noItems;
        }

        public event ItemSelectedHandler ItemSelected;

        public BomComponentListViewModel(List<BOM_Component> _items)
        {
            Components = _items;
        }

        /// <summary>
        /// Components stays null here and NoItems stays false until Search runs.
        /// </summary>
        public BomComponentListViewModel(string parentItemNo)
        {
            ParentItemNo = parentItemNo;
        }

        public async Task Search()
        {
            IsBusy = true;

            // Clearing Components sets NoItems to true through its setter, so the next line resets
            // it and no empty-list message shows while the request is in flight.
            Components = null;

            NoItems = false;

            var request = new Request(ParentItemNo);

            var response = await Task.Run(() => request.Send());

            // A missing response or any status other than 200 is thrown as a plain Exception with
            // no message, after clearing IsBusy.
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
                var hhArr = JsonConvert.DeserializeObject<List<BOM_Component>>(response.Content);

                Components = hhArr;

                if (Components == null || Components.Count == 0)
                    NoItems = true;
                else
                    NoItems = false;
            }
            catch (Exception e)
            {
                // Any deserialization failure is replaced by a plain Exception; the finally block
                // clears IsBusy again either way.
                IsBusy = false;
                throw new Exception();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
