namespace Ghost.Core.Types
{
    /// <summary>
    /// Outcome of a service or API call; also the JSON body of the API answers.
    /// </summary>
    public class Result
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Outcome carrying data.
    /// </summary>
    public class Result<T> : Result
    {
        public T Data { get; set; }
    }
}
