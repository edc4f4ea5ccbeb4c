namespace WelteNor.Models.Data.API.Navision.Tables.SelvaRen
{
    /// <summary>
    /// One line of a production order, as listed on the Pick Production Order page.
    /// </summary>
    public class Prod_Order_Line
    {
        public string ProdOrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }

        public string QuantityToShow => Quantity.ToString("0.##");

        /// <summary>
        /// Set on the first line of each order only, so the order has one remove button.
        /// </summary>
        public bool RemoveVisible { get; set; }
    }

    /// <summary>
    /// A component still to pick for a production order; BinCode is the first bin with stock.
    /// </summary>
    public class Prod_Order_Component
    {
        public string ProdOrderNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public string BinCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal Picked { get; set; }
        public decimal Remaining { get; set; }
    }
}
