namespace VelvoTec.Entities
{
    /// <summary>
    /// Envelope of every answer of the API: Error with its ErrorDescription, or the Result; lists
    /// that come in pages also carry TotalPages.
    /// </summary>
    public class RootObject<T>
    {
        public bool Error { get; set; }
        public string ErrorDescription { get; set; }
        public T Result { get; set; }
        public int TotalPages { get; set; }
    }
}
