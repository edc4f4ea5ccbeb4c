/*
 * Three possible outcomes of a kitting item search: an error, the correct item or an incorrect
 * item.
 */
using WelteNor.Models.Data.API;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
	public enum SearchResult
	{
		Error,
		CorrectItem,
		IncorrectItem
	}
}
