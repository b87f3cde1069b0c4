namespace Belrofen.Model
{
    /// <summary>
    /// Error returned by the APIs.
    /// </summary>
    public class ErrorBody
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public string ExceptionDetail { get; set; }
    }

    /// <summary>
    /// Result data returned by the APIs with its item count.
    /// </summary>
    public class ResponseBody<T>
    {
        public T Data { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// All matches before paging, where a list is paged (Count is then the page's items).
        /// </summary>
        public int? TotalCount { get; set; }
    }

    /// <summary>
    /// Outcome of an API action that returns no data.
    /// </summary>
    public class SimpleReponseBody
    {
        public bool Succeeded { get; set; }

        public int Code { get; set; }

        public string Message { get; set; }
    }
}
