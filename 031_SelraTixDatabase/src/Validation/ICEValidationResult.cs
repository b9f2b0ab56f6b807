/*
 * Holds one ICE validation message as read-only values: the check name, its severity, description,
 * help text, the CUB it came from, and the table, column and primary key it points to.
 */
namespace SelraTix.Database.Validation
{
    public class ICEValidationResult
    {
        private readonly string _iceName;
        private readonly ICEValidationType _type;
        private readonly string _description;
        private readonly string _table;
        private readonly string _column;
        private readonly MsiDataRowPrimaryKey _primaryKey;
        private readonly string _help;
        private readonly string _cubPath;
        
        /// <summary>
        /// Stores the values as given; ICEValidator passes empty strings for missing location
        /// fields and null for primaryKey when there are no key values.
        /// </summary>
        public ICEValidationResult(string iceName, ICEValidationType type, string description, string help, string cubPath, string table, string column, MsiDataRowPrimaryKey primaryKey)
        {
            _iceName = iceName;
            _type = type;
            _description = description;
            _help = help;
            _cubPath = cubPath;
            _table = table;
            _column = column;
            _primaryKey = primaryKey;
        }

        public string ICEName => _iceName;
        public ICEValidationType ICEType => _type;
        public string Description => _description;
        public string Help => _help;
        public string CubPath => _cubPath;
        public string Table => _table;
        public string Column => _column;
        public MsiDataRowPrimaryKey PrimaryKey => _primaryKey;
    }
}
