namespace FieldServiceApp.Helpers.Swagger.Client
{
    /// <summary>
    /// Gives access to the configuration of a Lannevia API class.
    /// </summary>
    public interface IApiAccessor
    {
        /// <summary>
        /// The configuration (base path and default headers) of the API.
        /// </summary>
        Configuration Configuration { get; set; }

        /// <summary>
        /// The base path of the API.
        /// </summary>
        string GetBasePath();
    }
}
