namespace SelraTix.Database
{
    /// <summary>
    /// One column of a foreign key and the primary key column it refers to.
    /// </summary>
    public class MsiForeignKeyPair
    {
        public MsiForeignKeyPair(MsiDataColumn column, MsiDataColumn relatedColumn)
        {
            Column = column;
            RelatedColumn = relatedColumn;
        }

        /// <summary>
        /// The foreign key column.
        /// </summary>
        public MsiDataColumn Column { get; }

        /// <summary>
        /// The primary key column of the related table.
        /// </summary>
        public MsiDataColumn RelatedColumn { get; }
    }
}
