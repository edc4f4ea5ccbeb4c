/*
 * Holds the server settings every request needs and a catalogue of endpoints. An instance pairs an
 * authorization parameter, a base address and a timeout. Live and Test build the two ready-made
 * instances, and ApiRequest reads whichever one is stored under the "apiConnection" application
 * property. Each static Endpoint field pairs an HTTP method with a path relative to the base
 * address. The request classes build a RestRequest from an Endpoint after replacing brace
 * placeholders such as {id} with string.Replace.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using WelteNor.Models.Data.API.Credentials;
using Xamarin.Forms;

namespace WelteNor.Models.Data.API
{
    public class ApiConnection
    {
        /// <summary>
        /// Each request adds this same Parameter object to its own parameter list, so every request
        /// made through this connection carries the same authorization.
        /// </summary>
        public Parameter AuthorizationParameter { get; set; }
        /// <summary>
        /// Each Send builds a new RestClient from this value, and the endpoint paths below are
        /// appended to it.
        /// </summary>
        public string BaseURL { get; set; }

        /// <summary>
        /// Milliseconds, copied onto each RestRequest; both factories set 10000, which is ten
        /// seconds.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// The WELTENOR_LIVE_URL environment variable overrides the base address. The ?? falls back
        /// only when GetEnvironmentVariable returns null, that is, when the variable is not set.
        /// </summary>
        public static ApiConnection Live()
        {
            return new ApiConnection()
            {
                AuthorizationParameter = Credentials.Live.AuthorizationParameter,
                BaseURL = Environment.GetEnvironmentVariable("WELTENOR_LIVE_URL") ?? "https://warehouse-api.example", //Live
                Timeout = 10000
            };
        }

        /// <summary>
        /// Same shape as Live with the test credentials and the WELTENOR_TEST_URL variable.
        /// Switching environments means storing the other instance under "apiConnection" before any
        /// request object is created, because ApiRequest reads it at construction.
        /// </summary>
        public static ApiConnection Test()
        {
            return new ApiConnection()
            {
                AuthorizationParameter = Credentials.Test.AuthorizationParameter,
                BaseURL = Environment.GetEnvironmentVariable("WELTENOR_TEST_URL") ?? "https://warehouse-api-test.example", //Test
                Timeout = 10000
            };
        }

        #region Static Endpoints
        /// <summary>
        /// These endpoint fields are public, static and writable, so assigning a field or its URL
        /// or Method changes the target of every request created afterwards in the process.
        /// </summary>
        public static Endpoint Authenticate = new Endpoint()
        {
            Method = Method.POST,
            URL = "/api/authenticate"
        };

        /// <summary>
        /// POST with no placeholder; the lookup data travels in the body the caller supplies.
        /// </summary>
        public static Endpoint Navision_SelvaRen_Items_ByCrossReference = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/Items/ByCrossReference"
        };

        #region SelvaRen

        /// <summary>
        /// The request must replace {no} with the item number: item "ABC" gives
        /// /navision/SelvaRen/Items/ABC/Inventory. An unreplaced token stays in the path with its
        /// braces.
        /// </summary>
        public static Endpoint Navision_SelvaRen_Items_Inventory = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/Items/{no}/Inventory"
        };

        public static Endpoint Navision_SelvaRen_Items_WhereUsed = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/Items/{no}/WhereUsed"
        };

        public static Endpoint Navision_SelvaRen_Items_BomComponents = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/Items/{no}/BomComponents"
        };

        /// <summary>
        /// Both tokens must be replaced: location "MAIN" and bin "A01" give
        /// /navision/SelvaRen/Locations/MAIN/Bins/A01/Contents.
        /// </summary>
        public static Endpoint Navision_SelvaRen_Locations_Bins_Contents = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/Locations/{location}/Bins/{bin}/Contents"
        };

        #endregion SelvaRen

        #region AlmeviaARS

        #region Transfer

        /// <summary>
        /// GetTransferListByUserActive fills {username} from its constructor argument.
        /// </summary>
        public static Endpoint AlmeviaARS_Transfer_GetTransferListByUserActive = new Endpoint()
        {
            Method = Method.GET,
            URL = "/turbonars/transfer/byuser/{username}/active"
        };

        /// <summary>
        /// DeleteTransfer and PostTransfer share the path template /turbonars/transfer/{id}, so the
        /// Method value alone decides which operation the server receives; editing either Method
        /// changes that call's meaning.
        /// </summary>
        public static Endpoint AlmeviaARS_Transfer_DeleteTransfer = new Endpoint()
        {
            Method = Method.DELETE,
            URL = "/turbonars/transfer/{id}"
        };

        public static Endpoint Navision_SelvaRen_Bins = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/Bins"
        };

        /// <summary>
        /// Unlike PostTransfer, the create call has no ID in its path; the new transfer travels in
        /// the body.
        /// </summary>
        public static Endpoint AlmeviaARS_Transfer_CreateTransfer = new Endpoint()
        {
            Method = Method.POST,
            URL = "/turbonars/transfer"
        };

        /// <summary>
        /// PostTransfer fills {id} from the nested Transfer's RecordID.
        /// </summary>
        public static Endpoint AlmeviaARS_Transfer_PostTransfer = new Endpoint()
        {
            Method = Method.POST,
            URL = "/turbonars/transfer/{id}"
        };

        #endregion Transfer

        #region OverViewPageData

        public static Endpoint Navision_GetOverViewPageData = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/OverViewPageData"
        };

        #endregion OverviewPageData

        #region Packaging
        public static Endpoint Navision_RalrenorDailyProductionSchedule_PullBulk = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/PullBulk"
        };

        /// <summary>
        /// The Task endpoints below share this prefix and the {taskID} token, which each caller
        /// must replace.
        /// </summary>
        public static Endpoint Navision_RalrenorDailyProductionSchedule_Task = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Task/{taskID}"
        };

        #region Exclusions
        /// <summary>
        /// CreateExclusion sends a POST here with no placeholder; UpdateExclusion uses the same
        /// base path with /{id} and PUT.
        /// </summary>
        public static Endpoint AlmeviaARS_ShippingPickingExclusions_CreateExclusion = new Endpoint()
        {
            Method = Method.POST,
            URL = "/turbonars/ShippingPickingExclusions"
        };
        #endregion
        public static Endpoint Navision_RalrenorDailyProductionSchedule_Task_Kit = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Task/{taskID}/Kit"
        };

        public static Endpoint Navision_RalrenorDailyProductionSchedule_Task_PrintTaskSheet = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Task/{taskID}/PrintTaskSheet"
        };

        public static Endpoint Navision_RalrenorDailyProductionSchedule_Task_CreateHeader = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Task/{taskID}/CreateHeader"
        };

        public static Endpoint Navision_RalrenorDailyProductionSchedule_TasksWeCanReprint = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/TasksWeCanReprint"
        };

        public static Endpoint AlmeviaARS_PalletTagsPrinters_GetPalletTagsPrinters = new Endpoint()
        {
            Method = Method.GET,
            URL = "/turbonars/PalletTagsPrinters"
        };

        /// <summary>
        /// Read by GetListNeedsAck as a bodiless GET.
        /// </summary>
        public static Endpoint AlmeviaARS_ShippingPickingExclusions_GetListNeedsAck = new Endpoint()
        {
            Method = Method.GET,
            URL = "/turbonars/ShippingPickingExclusions/NeedsAck"
        };

        /// <summary>
        /// UpdateExclusion fills {id} from the exclusion's RecordID.
        /// </summary>
        public static Endpoint AlmeviaARS_ShippingPickingExclusions_UpdateExclusion = new Endpoint()
        {
            Method = Method.PUT,
            URL = "/turbonars/ShippingPickingExclusions/{id}"
        };

        /// <summary>
        /// {no} is replaced the same way as in the other Items endpoints.
        /// </summary>
        public static Endpoint Navision_SelvaRen_Items_PrintPalletTag = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/Items/{no}/PrintPalletTag"
        };

        public static Endpoint Navision_RalrenorDailyProductionSchedule_Kitting = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Kitting"
        };

        /// <summary>
        /// PackagingDamagedLog Update fills {id} from Send's argument, not from the record it
        /// sends.
        /// </summary>
        public static Endpoint AlmeviaARS_PackagingDamagedLog_Update = new Endpoint()
        {
            Method = Method.PUT,
            URL = "/turbonars/PackagingDamagedLog/{id}"
        };

        public static Endpoint AlmeviaARS_PackagingDamagedLog_GetNotReplaced = new Endpoint()
        {
            Method = Method.GET,
            URL = "/turbonars/PackagingDamagedLog/GetNotReplaced"
        };

        public static Endpoint Navision_RalrenorDailyProductionSchedule_Task_KitComplete = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Task/{taskID}/KitComplete"
        };

        /// <summary>
        /// The token here is {recordID}, not {id}; the Replace request replaces exactly that
        /// string, so renaming the token in only one place leaves braces in the sent path.
        /// </summary>
        public static Endpoint AlmeviaARS_PackagingDamagedLog_Replace = new Endpoint()
        {
            Method = Method.POST,
            URL = "/turbonars/PackagingDamagedLog/{recordID}/Replace"
        };

        /// <summary>
        /// Read by GetTasksWeCanMove as a bodiless GET.
        /// </summary>
        public static Endpoint AlmeviaARS_PackagingTaskHeader_GetTasksWeCanMove = new Endpoint()
        {
            Method = Method.GET,
            URL = "/turbonars/PackagingTaskHeader/GetTasksWeCanMove"
        };

        /// <summary>
        /// The Move request fills {taskID} from Send's argument and posts the move body.
        /// </summary>
        public static Endpoint AlmeviaARS_PackagingTaskHeader_Move = new Endpoint()
        {
            Method = Method.POST,
            URL = "/turbonars/PackagingTaskHeader/{taskID}/Move"
        };

        /// <summary>
        /// Read by GetVersionCode as a bodiless GET.
        /// </summary>
        public static Endpoint AlmeviaARS_WelteNorVersionCode_GetVersionCode = new Endpoint()
        {
            Method = Method.GET,
            URL = "/turbonars/WelteNorVersionCode/GetVersionCode"
        };

        /// <summary>
        /// {taskID} sits after /Kitting/ here, not after /Task/ as in the endpoints above.
        /// </summary>
        public static Endpoint Navision_RalrenorDailyProductionSchedule_KittingTask = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Kitting/{taskID}"
        };

        
        #endregion //Packaging

        #region Picking

        /// <summary>
        /// POST despite being a list read; any filter goes in the body the caller sends.
        /// </summary>
        public static Endpoint Navision_RalrenorDailyProductionSchedule_Tasks = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/RalrenorDailyProductionSchedule/Tasks"
        };

        public static Endpoint Navision_SalesHeader_OrdersToPick = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/SalesHeader/OrdersToPick"
        };

        /// <summary>
        /// The Pick, UnPick and DonePicking endpoints below share this {orderNo} token; order "SO1"
        /// gives /navision/OrderProcessMonitor/Order/SO1/ItemsToPick.
        /// </summary>
        public static Endpoint Navision_OrderProcessMonitor_GetItemsToPick = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/OrderProcessMonitor/Order/{orderNo}/ItemsToPick"
        };

        public static Endpoint Navision_OrderProcessMonitor_Pick = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/OrderProcessMonitor/Order/{orderNo}/PickItem"
        };

        public static Endpoint Navision_OrderProcessMonitor_UnPick = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/OrderProcessMonitor/Order/{orderNo}/UnPickItem"
        };

        public static Endpoint Navision_OrderProcessMonitor_DonePicking = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/OrderProcessMonitor/Order/{orderNo}/DonePicking"
        };

        #endregion Picking

        #region Production Orders

        /// <summary>
        /// {prodOrderNo} is shared by the three production order endpoints and must be replaced in
        /// each.
        /// </summary>
        public static Endpoint Navision_SelvaRen_ProductionOrder_Lines = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/ProductionOrder/{prodOrderNo}/Lines"
        };

        public static Endpoint Navision_SelvaRen_ProductionOrder_ComponentsToPick = new Endpoint()
        {
            Method = Method.GET,
            URL = "/navision/SelvaRen/ProductionOrder/{prodOrderNo}/ComponentsToPick"
        };

        public static Endpoint Navision_SelvaRen_ProductionOrder_PickComponent = new Endpoint()
        {
            Method = Method.POST,
            URL = "/navision/SelvaRen/ProductionOrder/{prodOrderNo}/PickComponent"
        };

        #endregion Production Orders


        #endregion AlmeviaARS

        #endregion
    }
}
