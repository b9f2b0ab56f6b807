/*
 * Infers foreign keys across an MSI database from column names alone. A table serves as a key
 * table when it has a primary key, at least one key column without an underscore, and a key column
 * named exactly like the table. Another table references it when, for each key column, it has a
 * column containing that column's stem plus an underscore. Each combination of such columns
 * becomes one foreign key stored on the referencing table. The combinations come from a tree with
 * one level per key column, read from root to each leaf.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Database.Services
{
    internal class MsiForeignKeyBuilder : IMsiForeignKeyBuilder 
    {
        public void BuildForeignKeys(MsiDatabase database)
        {
            foreach (MsiDataTable table in database.Tables)
            {
                // Keys are added only to the table of the current outer iteration. Clearing it
                // here, before the inner loop, empties each table once before its keys are
                // inferred, so repeated builds do not accumulate keys.
                table.ForeignKeys.Clear();
                foreach (MsiDataTable fkCandidate in database.Tables)
                {
                    // The argument order is swapped relative to the loop names. The inner variable
                    // is the primary-key table and the outer table is the possible key holder. A
                    // table is also tested against itself.
                    InternalBuildForeignKeysForTwoTables(fkCandidate, table);
                }
            }
        }

        public void DropForeignKeys(MsiDatabase database)
        {
            foreach (MsiDataTable table in database.Tables)
            {
                table.ForeignKeys.Clear();
            }
        }

        /// <summary>
        /// Returns the Cartesian product of the levels, one element per level in level order. For
        /// example, levels {A1,A2} and {B1} give [A1,B1] and [A2,B1]. With no levels, the root
        /// alone is a leaf and the result is one empty path.
        /// </summary>
        private List<List<T>> GetAllPaths<T>(ICollection<T>[] levels)
        {
            TreeNode<T> root = new TreeNode<T>();

            List<TreeNode<T>> level = new List<TreeNode<T>>();
            level.Add(root);

            for (int i = 0; i < levels.Length; i++)
            {
                level = AddAll(levels.ElementAt(i), level);
            }

            List<List<T>> allPaths = new List<List<T>>();
            // A stack enumerates newest first, so each recorded path runs from leaf to root and
            // must be reversed afterwards.
            Traverse(root, root, new Stack<T>(), allPaths);
            InverseOutput(allPaths);
            return allPaths;
        }

        private void InternalBuildForeignKeysForTwoTables(MsiDataTable pkTable, MsiDataTable fkCandidate)
        {
            List<MsiDataColumn> pkColumns = pkTable.Columns.Where(x => x.IsPrimaryKey).ToList();
            if (pkColumns.Count > 0)
            {
                if (AtLeastOnePKHasNoUnderscore(pkColumns))
                {
                    if (AtLeastOneMatchesTableName(pkTable, pkColumns))
                    {
                        MultiMap<MsiDataColumn, MsiDataColumn> mappedKeys = SearchFkColumns(fkCandidate, pkColumns);
                        // A key is created only when the mapped keys number as many as the primary
                        // key columns. A composite key with one unmatched column therefore yields
                        // no foreign key.
                        if (mappedKeys.Keys.Count == pkColumns.Count)
                        {
                            CreateForeignKeyConstraint(fkCandidate, pkColumns, mappedKeys);
                        }
                    }
                }
            }
        }

        private void CreateForeignKeyConstraint(MsiDataTable fkHolder, List<MsiDataColumn> pkColumns, 
            MultiMap<MsiDataColumn, MsiDataColumn> mappedKeys)
        {
            foreach (List<MsiDataColumn> fkColumns in GetAllPaths(ConvertMappedKeysAsArrayOfLists(mappedKeys)))
            { 
                // Drops a combination equal, element by element, to the primary key columns, which
                // would make a key refer to itself.
                if (!pkColumns.SequenceEqual(fkColumns))
                {
                    MsiForeignKey key = new MsiForeignKey(pkColumns, fkColumns);
                    fkHolder.ForeignKeys.Add(key);
                }
            }
        }

        private ICollection<MsiDataColumn>[] ConvertMappedKeysAsArrayOfLists(MultiMap<MsiDataColumn, MsiDataColumn> mappedKeys)
        {
            ICollection<MsiDataColumn>[] levels = new List<MsiDataColumn>[mappedKeys.Keys.Count];
            for (int i = 0; i < mappedKeys.Keys.Count; i++)
            {
                MsiDataColumn key = mappedKeys.Keys.ElementAt(i);
                levels[i] = mappedKeys[key];
            }

            return levels;
        }

        private MultiMap<MsiDataColumn, MsiDataColumn> SearchFkColumns(MsiDataTable fkCandidate, List<MsiDataColumn> pkColumns)
        {
            MultiMap<MsiDataColumn, MsiDataColumn> mappedKeys = new MultiMap<MsiDataColumn, MsiDataColumn>();
            foreach (MsiDataColumn pkColumn in pkColumns)
            {
                foreach (MsiDataColumn column in fkCandidate.Columns)
                {
                    // For example, key column Directory gives Directory_, which matches both
                    // Directory_ and Directory_Parent by substring. A table can therefore yield
                    // several candidates for one key column.
                    string fkNameToFind = ConstructFkNameToFind(pkColumn.ColumnName);
                    if (column.ColumnName.Contains(fkNameToFind))
                    {
                        mappedKeys.Put(pkColumn, column);
                    }
                }
            }
            return mappedKeys;
        }

        private string ConstructFkNameToFind(string columnName)
        {
            return columnName.Split("_".ToCharArray())[0] + "_";
        }

        private bool AtLeastOnePKHasNoUnderscore(List<MsiDataColumn> pks)
        {
            bool result = false;

            foreach (MsiDataColumn pk in pks)
            {
                // A name without an underscore splits into one part. Directory_ splits into two
                // parts because the trailing empty part is kept.
                if (pk.ColumnName.Split("_".ToCharArray()).Length == 1)
                {
                    result = true;
                }
            }

            return result;
        }

        private bool AtLeastOneMatchesTableName(MsiDataTable pkTable, List<MsiDataColumn> pkColumns)
        {
            // This is an exact, case-sensitive comparison, for example table Component with key
            // column Component.
            return pkColumns.Select(x => x.ColumnName).Contains(pkTable.TableName);
        }

        private MsiDataColumn FindParentColumn(IList<MsiDataTable> dataTables, string candidateName)
        {
            foreach (MsiDataTable table in dataTables)
            {
                if (table.TableName.Equals(candidateName))
                {
                    foreach (MsiDataColumn column in table.Columns)
                    {
                        if (column.ColumnName.Equals(candidateName))
                        {
                            return column;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives each parent one child per value and returns the children as the next level, so the
        /// level size multiplies: 2 parents and 3 values give 6 nodes.
        /// </summary>
        private List<TreeNode<T>> AddAll<T>(ICollection<T> values, List<TreeNode<T>> parents)
        {
            List<TreeNode<T>> level = new List<TreeNode<T>>();
            foreach (TreeNode<T> parent in parents)
            {
                foreach (T value in values)
                {
                    TreeNode<T> child = new TreeNode<T>();
                    child.AddItem(value);
                    parent.AddChildNode(child);
                    level.Add(child);
                }
            }

            return level;
        }

        private void RegisterPath<T>(Stack<T> path, List<List<T>> output)
        {
            List<T> newPath = new List<T>(path.Count);
            foreach (T value in path)
            {
                newPath.Add(value);
            }
            output.Add(newPath);
        }

        private void InverseOutput<T>(List<List<T>> output)
        {
            foreach (List<T> path in output)
            {
                path.Reverse();
            }
        }

        private void Traverse<T>(TreeNode<T> node, TreeNode<T> root, Stack<T> path, List<List<T>> output)
        {
            if (node != root)
            {
                // The root holds no item, so only real nodes are pushed. The matching pop below
                // restores the shared stack for sibling branches.
                path.Push(node.Items.First());
            }

            if (node.Children == null || node.Children.Count == 0)
            {
                RegisterPath(path, output);
            }
            else
            {
                foreach (TreeNode<T> n in node.Children)
                {
                    Traverse(n, root, path, output);
                }
            }

            if (node != root)
            {
                path.Pop();
            }   
        }
    }
}
