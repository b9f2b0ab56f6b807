namespace SelraTix.Models
{
    /// <summary>
    /// Class ODBCAttributeWindowModel
    /// </summary>
    internal class ODBCAttributeWindowModel
    {
        /// <summary>
        /// Gets or sets the foreign key.
        /// </summary>
        public string ForeignKey { get; set; }

        /// <summary>
        /// Gets or sets the attribute.
        /// </summary>
        public string Attribute { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }
    }
}
