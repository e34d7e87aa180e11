namespace Braroro.Elvovia.TC.Libs.Rest.Microsoft
{
    /// <summary>
    /// A query parameter of a request.
    /// </summary>
    public class RestParameter
    {
        public RestParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
