/*
 * Holds a named string setting with an IsEncrypted flag, but nothing here encrypts or decrypts
 * Value.
 */
namespace Ghost.Model.Common.Configuration
{
    public class ConfigurationClientModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsEncrypted { get; set; }
    }
}
