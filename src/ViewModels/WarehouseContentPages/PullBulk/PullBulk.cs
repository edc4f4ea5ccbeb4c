/*
 * Declares which page started a bulk pull and what an item search returned.
 */
using WelteNor.Models.Data.API;
using WelteNor.Models.Data.API.Navision.Tables.SelvaRen;
using WelteNor.Views.WarehouseContentPages.PullBulk;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
	/// <summary>
	/// PullingBulk is first, so it is the default value 0.
	/// </summary>
	public enum CallingPage
	{
		PullingBulk,
		Kitting,
		Replacements,
		MultiKit
	}
	/// <summary>
	/// Same members as the other SearchResult enums but a distinct type, so converting needs a
	/// cast.
	/// </summary>
	public enum SearchResult
	{
		Error,
		CorrectItem,
		IncorrectItem
	}
}
