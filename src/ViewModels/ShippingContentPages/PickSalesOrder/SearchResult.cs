/*
 * Search outcome for sales order picking: error, correct or incorrect item; a separate type from
 * the same-named enums in other namespaces.
 */
using System.Net.Http.Headers;
using WelteNor.Models.Data.API;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Views.ShippingContentPages.PickSalesOrder;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelteNor.ViewModels.ShippingContentPages.PickSalesOrder
{
	public enum SearchResult
	{
		Error,
		CorrectItem,
		IncorrectItem
	}
}
