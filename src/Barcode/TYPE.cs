namespace QUABETO.ComLib.Barcode
{
    /// <summary>
    /// Barcode types that BarcodUtil.GenBarcode makes.
    /// </summary>
    public enum TYPE
    {
        EAN13,
        /// <summary>
        /// GenBarcode has no branch of its own for EAN8, so EAN8 returns an empty string.
        /// </summary>
        EAN8,
        Interleaved2of5
    }
}
