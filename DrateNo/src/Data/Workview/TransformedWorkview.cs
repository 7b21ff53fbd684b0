/*
 * Builds one grid from a workview job, placing column header rows, row header columns and data
 * cells in a single two-dimensional array indexed by column, then row. Transform counts the
 * first-set header members that lie before the definition's start indices and sizes the grid. It
 * then fills column headers, row headers and data cells in three passes that share one offset
 * rule. Header cells carry HeaderData with original coordinates of -1, while data cells carry the
 * parsed cell JSON and any variance formula found in their headers. Slots that no pass fills, such
 * as the corner where header rows meet header columns, stay null.
 */
using System;
using DrateNo.Utility;

namespace DrateNo.Data.Workview
{
    /// <summary>
    /// Holds information about processed cell
    /// </summary>
    public class TransformedCell
    {
        /// <summary>
        /// Grid cell data
        /// </summary>
        public Responses.Workview.Cell CellData { get; set; } = null;

        /// <summary>
        /// Header data (if in header - or else null)
        /// </summary>
        public Responses.Workview.CellElement HeaderData { get; set; } = null;

        /// <summary>
        /// Is in header (for quick checking)
        /// </summary>
        public bool InHeader { get; set; } = false;

        /// <summary>
        /// Original row
        /// </summary>
        public int OriginalRow { get; set; } = 0;

        /// <summary>
        /// Original column
        /// </summary>
        public int OriginalColumn { get; set; } = 0;

        /// <summary>
        /// Column Header Index - used for quick access
        /// </summary>
        public int ColumnHeaderIndex { get; set; } = 0;

        /// <summary>
        /// Row Header Index - used for quick access
        /// </summary>
        public int RowHeaderIndex { get; set; } = 0;

        /// <summary>
        /// Column formula
        /// </summary>
        public string ColumnFormula { get; set; } = null;

        /// <summary>
        /// Row formula
        /// </summary>
        public string RowFormula { get; set; } = null;
    }

    /// <summary>
    /// Implements transform for workview data for use in OpenWorkbookClass
    /// </summary>
    public class TransformedWorkview
    {
        /// <summary>
        /// The workview definition loaded from ELROBEX (or configured)
        /// </summary>
        public Responses.Workview.Definition Definition { get; set; } = null;

        /// <summary>
        /// The workview request from ELROBEX 
        /// </summary>
        public Responses.Workview.WorkviewJob WorkviewJob { get; set; } = null;

        /// <summary>
        /// Cells of the transformed grid, indexed by column then row
        /// </summary>
        public TransformedCell[,] Cells { get; set;  }

        /// <summary>
        /// Columns before header starts
        /// </summary>
        public int ColumnsBeforeHeader { get; set; } = 0;

        /// <summary>
        /// Rows before header starts
        /// </summary>
        public int RowsBeforeHeader { get; set; } = 0;

        /// <summary>
        /// Row count
        /// </summary>
        public int RowCount { get; set; } = 0;

        /// <summary>
        /// Column count
        /// </summary>
        public int ColumnCount { get; set; } = 0;

        /// <summary>
        /// Column header row count - subtract to get row index
        /// </summary>
        public int ColumnHeaderCount { get; set; } = 0;

        /// <summary>
        /// Row header column count - subtract to get column index
        /// </summary>
        public int RowHeaderCount { get; set; } = 0;

        /// <summary>
        /// Transform raw workview into job
        /// </summary>
        /// <param name="definition">Workview definition</param>
        /// <param name="job">Workview job returned by the server</param>
        /// <returns>The transformed workview</returns>
        public static TransformedWorkview Transform(Responses.Workview.Definition definition, Responses.Workview.WorkviewJob job)
        {
            // job.Rows and job.Columns give the data extent looped over below; the grid adds one
            // row per column header set and one column per row header set.
            int rows = job.Rows;
            int columns = job.Columns;

            int missingColumns = 0;
            int missingRows = 0;

            // Math.Abs treats a negative start as its magnitude; first-set members whose Set is
            // below it are counted as lying before the header.
            int startColumnIndex = Math.Abs(definition.ColumnStart);
            int startRowIndex = Math.Abs(definition.RowStart);

            // Every later pass indexes Columns[0] and Rows[0] without further checks, so a
            // missing, empty or member-less first set is rejected here.
            if (job.Workview.Rows == null || job.Workview.Columns == null || job.Workview.Rows.Length == 0 || job.Workview.Columns.Length == 0 || job.Workview.Columns[0].Members == null || job.Workview.Rows[0].Members == null)
            {
                throw new Exception("Workview missing columns or rows");
            }

            // missingColumns counts first-set column members with Set below the start column;
            // these stay to the left of the row header columns instead of after them.
            foreach (var column in job.Workview.Columns[0].Members)
            {

                if (column.Set < startColumnIndex)
                {
                    missingColumns += 1;
                }
            }

            // Likewise, missingRows counts rows that stay above the column header rows.
            foreach (var row in job.Workview.Rows[0].Members)
            {

                if (row.Set < startRowIndex)
                {
                    missingRows += 1;
                }
            }

            // The first dimension is data columns plus one per row header set; the second is data
            // rows plus one per column header set.
            TransformedCell[,] cells = new TransformedCell[(columns + job.Workview.Rows.Length), (rows + job.Workview.Columns.Length)];

            // Each column header set takes one grid row, pushed down by missingRows, and members
            // at or past missingColumns shift right by the row header width. Example: with two row
            // header sets and missingColumns of 1, member 0 lands in grid column 0 and member 1 in
            // grid column 3.
            for (int columnSet = 0; columnSet < job.Workview.Columns.Length; columnSet++)
            {
                for (int columnMember = 0; columnMember < job.Workview.Columns[columnSet].Members.Length; columnMember++)
                {
                    int blankRows = 0;
                    if (columnMember >= missingColumns)
                    {
                        blankRows += job.Workview.Rows.Length;
                    }
                    cells[(columnMember + blankRows), (columnSet + missingRows)] = new TransformedCell()
                    {
                        HeaderData = job.Workview.Columns[columnSet].Members[columnMember],
                        InHeader = true,
                        OriginalColumn = -1,
                        OriginalRow = -1,
                        ColumnHeaderIndex = columnSet,
                        RowHeaderIndex = -1
                    };
                }
            }

            // Row headers mirror this: each set takes one grid column after the missingColumns,
            // and members at or past missingRows shift down by the column header height.
            for (int rowSet = 0; rowSet < job.Workview.Rows.Length; rowSet++)
            {
                for (int rowMember = 0; rowMember < job.Workview.Rows[rowSet].Members.Length; rowMember++)
                {
                    int blankColumns = 0;
                    if (rowMember >= missingRows)
                    {
                        blankColumns += job.Workview.Columns.Length;
                    }
                    cells[rowSet + missingColumns, rowMember + blankColumns] = new TransformedCell()
                    {
                        HeaderData = job.Workview.Rows[rowSet].Members[rowMember],
                        InHeader = true,
                        OriginalColumn = -1,
                        OriginalRow = -1,
                        ColumnHeaderIndex = -1,
                        RowHeaderIndex = rowSet
                    };
                }
            }

            // A data cell is placed only where the first header sets have a member for both
            // indices; other positions in the rows by columns range stay null.
            for (int rowIndex = 0; rowIndex < rows; rowIndex++)
            {
                for (int colIndex = 0; colIndex < columns; colIndex++)
                {
                    if (colIndex < job.Workview.Columns[0].Members.Length && rowIndex < job.Workview.Rows[0].Members.Length)
                    {
                        int originalColumn = job.Workview.Columns[0].Members[colIndex].Column;
                        int originalRow = job.Workview.Rows[0].Members[rowIndex].Row;
                        // These are the same offsets the header passes use, so a data cell lines
                        // up under its column header and beside its row header. Example: with one
                        // row header set, two column header sets and nothing missing, data (0,0)
                        // goes to grid [1,2].
                        int missingColumnOffset = 0;
                        if (colIndex >= missingColumns)
                        {
                            missingColumnOffset += job.Workview.Rows.Length;
                        }
                        int missingRowOffset = 0;
                        if (rowIndex >= missingRows)
                        {
                            missingRowOffset += job.Workview.Columns.Length;
                        }

                        // Takes the lowercased principal of the first column header set, in set
                        // order, whose member at this column contains "variance". InBounds skips
                        // sets shorter than this index.
                        string columnFormula = null;
                        for (int i = 0; i < job.Workview.Columns.Length; i++) {
                            if (job.Workview.Columns[i].Members != null && global::DrateNo.Utility.Utilities.InBounds(job.Workview.Columns[i].Members, colIndex) && job.Workview.Columns[i].Members[colIndex].Principal != null)
                            {
                                var principal = job.Workview.Columns[i].Members[colIndex].Principal.ToLower();
                                if (principal.Contains("variance")) {
                                    columnFormula = principal;
                                    break;
                                }
                            }
                        }
                        // The same search runs over the row header sets for this row index.
                        string rowFormula = null;
                        for (int i = 0; i < job.Workview.Rows.Length; i++)
                        {
                            if (job.Workview.Rows[i].Members != null && global::DrateNo.Utility.Utilities.InBounds(job.Workview.Rows[i].Members, rowIndex) && job.Workview.Rows[i].Members[rowIndex].Principal != null)
                            {
                                var principal = job.Workview.Rows[i].Members[rowIndex].Principal.ToLower();
                                if (principal.Contains("variance"))
                                {
                                    rowFormula = principal;
                                    break;
                                }
                            }
                        }
                        

                        // The cell JSON is read from the workview's extra fields under a key built
                        // from the member's original column and row, for example c3r5. That key
                        // must be present for every placed cell.
                        cells[colIndex + missingColumnOffset, rowIndex + missingRowOffset] = new TransformedCell()
                        {
                            CellData = job.Workview.UnmappedFields[$"c{originalColumn}r{originalRow}"].ToObject<Responses.Workview.Cell>(),
                            InHeader = false,
                            OriginalColumn = originalColumn,
                            OriginalRow = originalRow,
                            ColumnFormula = columnFormula,
                            RowFormula = rowFormula
                        };
                    }
                }

            }

            // RowCount and ColumnCount equal the grid's dimensions, so callers can walk
            // Cells[column, row] up to them. The header counts give the offsets to subtract to get
            // back to data indices.
            return new TransformedWorkview()
            {
                RowCount = rows + job.Workview.Columns.Length,
                ColumnCount = columns + job.Workview.Rows.Length,
                ColumnHeaderCount = job.Workview.Columns.Length,
                RowHeaderCount = job.Workview.Rows.Length,
                ColumnsBeforeHeader = missingColumns,
                RowsBeforeHeader = missingRows,
                Definition = definition,
                WorkviewJob = job,
                Cells = cells
            };
        }
    }
}
