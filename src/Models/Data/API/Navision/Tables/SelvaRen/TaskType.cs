/*
 * Parent or child task kind; values start at 1, so default 0 names neither.
 */
namespace WelteNor.Models.Data.API.Navision.Tables.SelvaRen
{
    public enum TaskType
    {
        Parent = 1,
        Child = 2
    }
}
