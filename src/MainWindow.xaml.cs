/*
 * Runs a WPF Sudoku window that keeps a 9×9 grid of cells, each tied to a text box and to one of
 * nine blocks, and solves it by backtracking on a background worker. Blocks are either the
 * standard 3×3 squares or free-form shapes the user paints by clicking cells in block order;
 * free-form layouts can be edited, saved to a JSON settings file and loaded from one. The key-up
 * handler copies digits from the text boxes into each cell's valueSet, and a blue foreground marks
 * a digit as given. The solver reads and writes only valueSet and block lists on the worker
 * thread, and the completion handler copies the results back into the text boxes on the UI thread.
 * Solving is refused until all nine blocks hold nine cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Win32;


namespace Sudoku
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // We use Two dimensional array for maitaining the matrix. We use integer values to signify the numbers
        // we represnt every cell as such e.g. value = -1 empty, value = 1 ... 9 numbers

        #region private class definitions

        public class TBasicCell
        {
            /// <summary>
            /// Only -1 is treated as fillable by the solver, while FindPossible treats any value up
            /// to 0 as empty; digits 1 to 9 come from the text box.
            /// </summary>
            public int valueSet;
            /// <summary>
            /// The text box that shows this cell; the mouse handlers find a cell by comparing the
            /// event sender with this reference.
            /// </summary>
            public TextBox tb;

            public TBasicCell()
            {
            }
        }

        /// <summary>
        /// A grid cell that also knows its block; in free-form mode the block is null until the
        /// user assigns the cell.
        /// </summary>
        public class TCell : TBasicCell
        {
            /// <summary>
            /// Must point to the TBlock whose cells list contains this cell, since FindPossible
            /// reads the block through this reference and the click handlers use null to mean
            /// unassigned.
            /// </summary>
            public TBlock block;

            public TCell()
            {
            }
        }

        /// <summary>
        /// One Sudoku region of at most nine cells, with the colour used to paint its cells in
        /// free-form mode.
        /// </summary>
        public class TBlock
        {
            /// <summary>
            /// Holds cell references, not copies, so value changes on a cell are seen through the
            /// block; CheckPossible and FindPossible scan it.
            /// </summary>
            public Collection<TBasicCell> cells = new Collection<TBasicCell>();
            /// <summary>
            /// Set once per block in the constructor and reused as the background of each cell
            /// assigned to it.
            /// </summary>
            public SolidColorBrush brush;
            public void Clear()
            {
                cells.Clear();
            }
            /// <summary>
            /// Adds only while fewer than nine cells are held, and returns whether room is left
            /// after the call. Adding the 9th cell stores it and returns false, and adding to a
            /// full block stores nothing and also returns false, so false means full rather than
            /// failed.
            /// </summary>
            public bool Add(TBasicCell cell)
            {
                if (cells.Count < 9) cells.Add(cell);
                if (cells.Count < 9) return true; else return false;
            }
            /// <summary>
            /// Returns true only if the cell was in the list; the right-click handler clears the
            /// cell's block reference only on true.
            /// </summary>
            public bool Remove(TBasicCell cell)
            {
                int ind = cells.IndexOf(cell);
                if (ind >= 0)
                {
                    cells.RemoveAt(ind);
                    return true;

                }
                else return false;
            }

        }

        #endregion
        #region private properties
        /// <summary>
        /// Runs SolveSudoku off the UI thread; it is started by the solve buttons and reports back
        /// through SolvingCompleted.
        /// </summary>
        private BackgroundWorker calculationThread;

        /// <summary>
        /// Indexed [X, Y] with X the column and Y the row, both 0 to 8.
        /// </summary>
        private TCell[,] field = new TCell[9, 9];
        /// <summary>
        /// The nine regions, in standard mode the 3×3 squares numbered row by row from the top
        /// left.
        /// </summary>
        private TBlock[] gBlock = new TBlock[9];
        private TBlock tempBlock = new TBlock();

        /// <summary>
        /// Holds the block layout read from or written to a JSON file as per-block lists of x, y
        /// coordinates.
        /// </summary>
        private Settings settings = new Settings();

        /// <summary>
        /// Written by the worker and read by SolvingCompleted, which BackgroundWorker runs only
        /// after the work has ended.
        /// </summary>
        private bool solved = false;
        /// <summary>
        /// True when CheckPossible found a duplicate before solving, which selects the
        /// duplicate-number message.
        /// </summary>
        private bool formatError = false;
        /// <summary>
        /// True while a new free-form layout is being painted block by block; enables the mouse
        /// handlers and the automatic fill of the last block.
        /// </summary>
        private bool defFreeForm = false;
        /// <summary>
        /// True while an existing layout is edited; enables the mouse handlers but lets the user
        /// pick any block, including the last.
        /// </summary>
        private bool modifyFreeForm = false;
        /// <summary>
        /// Index of the block that left clicks add cells to; -1 in modify mode until a block is
        /// picked by clicking one of its cells.
        /// </summary>
        private int actBlock = 0;
        #endregion

        public MainWindow()
        {
            InitializeComponent();

            // DoWork runs on a pool thread and RunWorkerCompleted returns to the UI thread, so
            // only the completed handler touches the text boxes.
            calculationThread = new BackgroundWorker();
            calculationThread.DoWork += SolveSudoku;
            calculationThread.RunWorkerCompleted += SolvingCompleted;

            // Blocks must exist before InitStandard fills them and before the brushes are
            // assigned.
            for (int i = 0; i < 9; i++) gBlock[i] = new TBlock();

            Color[] blockColors = new Color[9]
            {
                Colors.Lavender, Colors.LightBlue, Colors.PaleTurquoise,
                Colors.LightGreen, Colors.Yellow, Colors.LightSalmon,
                Colors.Wheat, Colors.LightPink, Colors.Plum
            };
            for (int i = 0; i < 9; i++) gBlock[i].brush = new SolidColorBrush(blockColors[i]);

            // Every cell starts empty; the text boxes are attached afterwards.
            for (int Y = 0; Y < 9; Y++)
            {
                for (int X = 0; X < 9; X++)
                {
                    field[X, Y] = new TCell();
                    field[X, Y].valueSet = -1;
                }
            }

            // textBoxes[X, Y] is the text box tb<X+1><Y+1>
            TextBox[,] textBoxes = new TextBox[9, 9]
            {
                { tb11, tb12, tb13, tb14, tb15, tb16, tb17, tb18, tb19 },
                { tb21, tb22, tb23, tb24, tb25, tb26, tb27, tb28, tb29 },
                { tb31, tb32, tb33, tb34, tb35, tb36, tb37, tb38, tb39 },
                { tb41, tb42, tb43, tb44, tb45, tb46, tb47, tb48, tb49 },
                { tb51, tb52, tb53, tb54, tb55, tb56, tb57, tb58, tb59 },
                { tb61, tb62, tb63, tb64, tb65, tb66, tb67, tb68, tb69 },
                { tb71, tb72, tb73, tb74, tb75, tb76, tb77, tb78, tb79 },
                { tb81, tb82, tb83, tb84, tb85, tb86, tb87, tb88, tb89 },
                { tb91, tb92, tb93, tb94, tb95, tb96, tb97, tb98, tb99 }
            };
            // Links each cell to its text box so field[X, Y].tb is tb<X+1><Y+1>.
            for (int Y = 0; Y < 9; Y++)
            {
                for (int X = 0; X < 9; X++)
                {
                    field[X, Y].tb = textBoxes[X, Y];
                }
            }

            // Any digit already present in a text box becomes a blue given; Convert.ToInt32 throws
            // on text that is not a number.
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (field[i, j].tb.Text != "")
                    {
                        field[i, j].valueSet = Convert.ToInt32(field[i, j].tb.Text);
                        field[i, j].tb.Foreground = new SolidColorBrush(Colors.Blue);
                    }
                    else
                    {
                        field[i, j].valueSet = -1;
                        field[i, j].tb.Foreground = new SolidColorBrush(Colors.Black);
                    }
                }
            }

            // Runs last because it needs both the blocks and every cell's text box.
            InitStandard();
        }

        #region private methods
        /// <summary>
        /// Restores the standard layout: black region borders, hidden block indicator, each block
        /// refilled with its 3×3 cells, each cell's block reference reset and all backgrounds
        /// white. Any free-form layout is discarded.
        /// </summary>
        private void InitStandard ()
        {
            border1.BorderBrush = new SolidColorBrush(Colors.Black);
            border2.BorderBrush = border1.BorderBrush;
            border3.BorderBrush = border1.BorderBrush;
            border4.BorderBrush = border1.BorderBrush;
            border5.BorderBrush = border1.BorderBrush;
            border6.BorderBrush = border1.BorderBrush;
            border7.BorderBrush = border1.BorderBrush;
            border8.BorderBrush = border1.BorderBrush;
            border9.BorderBrush = border1.BorderBrush;
            tbActBlock.Visibility = Visibility.Hidden;
            lbActBlock.Visibility = Visibility.Hidden;
            // clear blocks

            for (int i = 0; i < 9; i++) gBlock[i].Clear();

            // Block index is X + Y * 3 over the 3×3 square positions; for example X = 1, Y = 2
            // gives block 7, holding columns 3 to 5 of rows 6 to 8.
            for (int Y = 0; Y < 3; Y++)
                for (int X = 0; X < 3; X++)
                {
                    for (int tY = 0; tY < 3; tY++)
                        for (int tX = 0; tX < 3; tX++)
                        {
                            gBlock[X + Y * 3].Add(field[X * 3 + tX, Y * 3 + tY]);
                        }
                }

            // Sets the matching back references; for example field[4, 7] is reached with X = 1, Y
            // = 1 on the row offset +3, +6 and gets gBlock[7], the same block the loop above put
            // it in.
            for (int Y = 0; Y < 3; Y++)
                for (int X = 0; X < 3; X++)
                {
                    field[X, Y].block = gBlock[0];
                    field[X + 3, Y].block = gBlock[1];
                    field[X + 6, Y].block = gBlock[2];
                    field[X, Y + 3].block = gBlock[3];
                    field[X + 3, Y + 3].block = gBlock[4];
                    field[X + 6, Y + 3].block = gBlock[5];
                    field[X, Y + 6].block = gBlock[6];
                    field[X + 3, Y + 6].block = gBlock[7];
                    field[X + 6, Y + 6].block = gBlock[8];
                }
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    field[i, j].tb.Background = new SolidColorBrush(Colors.White);
                }
            }


        }
        /// <summary>
        /// Prepares painting a free-form layout by emptying every block list, showing the block
        /// indicator, hiding the 3×3 borders with white and whitening every cell. Cells keep their
        /// block references, so callers either null them or overwrite them.
        /// </summary>
        private void InitFreeForm()
        {
            for (int i = 0; i < 9; i++) gBlock[i].Clear();
            tbActBlock.Visibility = Visibility.Visible;
            lbActBlock.Visibility = Visibility.Visible;
            border1.BorderBrush = new SolidColorBrush(Colors.White);
            border2.BorderBrush = border1.BorderBrush;
            border3.BorderBrush = border1.BorderBrush;
            border4.BorderBrush = border1.BorderBrush;
            border5.BorderBrush = border1.BorderBrush;
            border6.BorderBrush = border1.BorderBrush;
            border7.BorderBrush = border1.BorderBrush;
            border8.BorderBrush = border1.BorderBrush;
            border9.BorderBrush = border1.BorderBrush;
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    field[i, j].tb.Background = new SolidColorBrush(Colors.White);
                }
            }



        }
        /// <summary>
        /// Returns false if any block, row or column holds a digit twice; empty cells, shown as
        /// values up to 0, are skipped, and an empty grid counts as valid.
        /// </summary>
        bool CheckPossible()//Check if previous numbers enterd are valide
        {
            int i, j, num;


            //Check for boxes
            bool valid = true;
            bool[] boxNumCheck = new bool[10];
            bool[] colmCheck = new bool[10];
            bool[] rowsCheck = new bool[10];


            // For each block, a seen flag per digit; a digit met with its flag already set marks
            // the grid invalid.
            for (i = 0; i < 9; i++)
            {
                for (num = 0; num < 10; num++) boxNumCheck[num] = false;
                for (j = 0; j < gBlock[i].cells.Count; j++)
                {
                    if (gBlock[i].cells[j].valueSet > 0)
                    {
                        if (boxNumCheck[gBlock[i].cells[j].valueSet]) valid = false;
                        else boxNumCheck[gBlock[i].cells[j].valueSet] = true;
                    }
                }
            }
            // check column
            for (i = 0; i < 9; i++)
            {
                // This pass walks field[j, i] with i fixed as Y, so each run covers one row of
                // nine cells.
                for (num = 0; num < 10; num++) rowsCheck[num] = false;
                for (j = 0; j < 9; j++)
                {
                    if (field[j, i].valueSet > 0)
                        if (field[j, i].valueSet <= 9)
                        {
                            if (rowsCheck[field[j, i].valueSet])
                            {

                                valid = false;
                            }
                            else
                            {
                                rowsCheck[field[j, i].valueSet] = true;
                            }
                        }
                }
            }

            // This pass fixes X = i and walks Y, so each run covers one column.
            for (i = 0; i < 9; i++)
            {
                for (num = 0; num < 10; num++) colmCheck[num] = false;
                for (j = 0; j < 9; j++)
                {
                    if (field[i, j].valueSet > 0)
                        if (field[i, j].valueSet <= 9)
                        {
                            if (colmCheck[field[i, j].valueSet])
                            {

                                valid = false;
                            }
                            else
                            {
                                colmCheck[field[i, j].valueSet] = true;
                            }
                        }
                }
            }

            // valid is never set back to true, so one duplicate anywhere makes the result false
            // even though scanning goes on.
            return valid;

        }


        /// <summary>
        /// determines if the number are possible, before enter a number
        /// </summary>
        /// <param name="actX"></param>
        /// <param name="actY"></param>
        private List<int> FindPossible(int actX, int actY) // which numbers are possible in the square (X, Y)?
        {
            // We check all row, col, NxN to see if the number is available for placing.
            int x, y, num;
            // Returns the digits 1 to 9 not yet used in the cell's block, column or row, in
            // ascending order; a filled cell gets an empty list.
            List<int> retList = new List<int>();

            // For example, if the block holds 1 and 2, the column holds 3 and the row holds 9, the
            // result is 4, 5, 6, 7, 8.
            if (field[actX, actY].valueSet <= 0)
            {
                TBlock block;

                // Depends on the cell having a block; BtSolve_Click only starts solving when all
                // nine blocks are full.
                block = field[actX, actY].block;

                bool[] bNumberList = new bool[10] { false, false, false, false, false, false, false, false, false, false };
                for (x = 0; x < block.cells.Count; x++)
                {
                    if (block.cells[x].valueSet > 0)
                        if (block.cells[x].valueSet <= 9)
                        {
                            num = block.cells[x].valueSet;
                            bNumberList[num] = true;
                        }
                }
                // field[actX, x] fixes the column, so this marks the digits already in the cell's
                // column.
                for (x = 0; x < 9; x++)
                {
                    if (field[actX, x].valueSet > 0)
                        if (field[actX, x].valueSet <= 9) bNumberList[field[actX, x].valueSet] = true;
                }
                // field[x, actY] fixes the row, so this marks the digits already in the cell's
                // row.
                for (x = 0; x < 9; x++)
                {
                    if (field[x, actY].valueSet > 0)
                        if (field[x, actY].valueSet <= 9) bNumberList[field[x, actY].valueSet] = true;

                }
                // Only -1 produces candidates; a value of 0 passes the check above but returns an
                // empty list.
                if (field[actX, actY].valueSet < 0)
                {
                    for (num = 1; num <= 9; num++)
                    {
                        if (!bNumberList[num]) retList.Add(num);
                    }
                }
            }
            return retList;
        }
        /// <summary>
        /// recursive function to solve the given grid
        /// </summary>
        /// <param name="actIndex"></param>
        private bool FillCell(int actIndex)
        {
            // Backtracking solver: actIndex is the last position handled, in row-major order with
            // index = Y * 9 + X. Finds the next empty cell after it, tries each candidate and
            // recurses from there. It returns true once no empty cell remains, leaving the
            // solution in valueSet, or false after restoring the cell it changed.
            int i;
            bool result = true;
            bool cont = false;
            int actX = -1, actY = -1;

            if (actIndex < 81)
            {
                // Advances until an empty cell is found or index 80 is reached; for example index
                // 10 maps to X = 1, Y = 1.
                while (!cont && actIndex < 80)
                {
                    actIndex++;
                    actX = actIndex % 9;
                    actY = actIndex / 9;
                    cont = (field[actX, actY].valueSet == -1);
                }

                cont = false;
                // actX stays -1 only when the loop never ran, which happens when actIndex was
                // already 80, so there is nothing left to fill.
                if (actX >= 0 && actY >= 0)
                {
                    // When the scan stopped at index 80 on a filled cell, every cell is filled and
                    // this branch returns true.
                    if (field[actX, actY].valueSet == -1)
                    {
                        // Candidates are computed once while the cell is still -1, so values tried
                        // in the loop below do not change the list.
                        var possible = FindPossible(actX, actY);
                        if (possible.Count > 0)
                        {
                            for (i = 0; i < possible.Count; i++)
                            {
                                field[actX, actY].valueSet = possible.ElementAt(i);
                                // Recurses from this index so the next scan starts after the
                                // current cell.
                                if (FillCell(actIndex))
                                {
                                    // Setting i to Count ends the loop and keeps the value that
                                    // led to a full solution.
                                    i = possible.Count;
                                    cont = true;
                                }
                            }
                            if (!cont)
                            {
                                // Restoring -1 is needed so the caller's FindPossible sees this
                                // cell as empty when it tries its next candidate.
                                field[actX, actY].valueSet = -1;
                                result = false;
                            }
                        }
                        else
                        {
                            // No digit fits, so the cell stays -1 and the caller moves on to its
                            // next value.
                            result = false;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            else result = true;
            return result;
        }

        /// <summary>
        /// check x,y to be possible and fill the sudoku grid
        /// </summary>

        private void SolveSudoku(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; a grid with a duplicate is not searched at all, and
            // solved keeps its earlier value, which SolvingCompleted ignores because formatError
            // is checked too.
            formatError = !CheckPossible();
            if (!formatError)
            {
                solved = false;
                // Starting at -1 makes the first scan look at index 0, the top-left cell.
                solved = FillCell(-1);
            } 
        }
        /// <summary>
        /// Runs on the UI thread after SolveSudoku returns, so it may update the controls.
        /// </summary>
        private void SolvingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (solved && !formatError)
            {
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        // Writes every value into its text box; givens keep their blue foreground
                        // and new digits keep the black of an empty cell.
                        field[i, j].tb.Text = Convert.ToString(field[i, j].valueSet);
                    }
                }
            }
            else
            {
                if (!formatError) MessageBox.Show("Some thing went wrong :-(", "Solving error!");
                else MessageBox.Show("Twice the same number found :-(", "Solving error!");
            }
            // Re-enables the controls and clears the wait cursor set by BtSolve_Click, on success
            // and failure alike.
            ctClearAll.IsEnabled = true;
            btClearResult.IsEnabled = true;
            btSolve.IsEnabled = true;
            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// starts the solving in the background
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Starts the worker directly, without the block completeness check or the control
            // disabling done by BtSolve_Click; BackgroundWorker throws if it is already busy.
            calculationThread.RunWorkerAsync();
        }

        private void BtSolve_Click(object sender, RoutedEventArgs e)
        {
            int i;
            bool runSolve = true;
            // Counts alone are checked: all nine blocks must hold nine cells, covering 81 cells,
            // before solving starts.
            for (i = 0; i < 9; i++) 
            {
                if (gBlock[i].cells.Count < 9) runSolve = false;
            }    
            
            if (runSolve)
            {
                // Disabling these buttons keeps the grid from being cleared and the worker from
                // being started again while it runs; SolvingCompleted re-enables them.
                ctClearAll.IsEnabled = false;
                btClearResult.IsEnabled = false;
                btSolve.IsEnabled = false;

                Mouse.OverrideCursor = Cursors.Wait; 
                calculationThread.RunWorkerAsync();

            }
            else
            {
                MessageBox.Show("Setting of blocks not complete!");
            }
        }

        /// <summary>
        /// Empties every cell, givens included, and turns them black so none is treated as a given
        /// any more.
        /// </summary>
        private void CtClearAll_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    field[i, j].tb.Text = "";
                    field[i, j].valueSet = -1;
                    field[i, j].tb.Foreground = new SolidColorBrush(Colors.Black);
                }
            }
        }

        private void BtClearResult_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Keeps cells whose foreground matches blue, which are the givens, by
                    // comparing the text forms of the brush and the colour; solved and invalid
                    // cells are emptied.
                    if (field[i, j].tb.Foreground.ToString() != Colors.Blue.ToString())
                    {
                        field[i, j].tb.Text = "";
                        field[i, j].valueSet = -1;
                        field[i, j].tb.Foreground = new SolidColorBrush(Colors.Black);
                    }
                }
            }
        }

        /// <summary>
        /// Rescans all 81 text boxes on every key release and syncs valueSet with them: a digit 1
        /// to 9 is stored, and anything else is cleared to an empty cell.
        /// </summary>
        private void Tb_KeyUp(object sender, KeyEventArgs e)
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (field[i, j].tb.Text != "")
                    {
                        try
                        {
                            // Convert.ToInt32 throws on text that is not a number or is too large,
                            // which the catch below turns into an empty cell.
                            int val = Convert.ToInt32(field[i, j].tb.Text);
                            if (val < 10 && val > 0)
                            {
                                // a solved digit already holds its value and stays black
                                if (field[i, j].valueSet != val) field[i, j].tb.Foreground = new SolidColorBrush(Colors.Blue);
                                // For example, typing 5 into an empty cell turns it blue and
                                // stores 5, while an unchanged solved 5 keeps its colour.
                                field[i, j].valueSet = Convert.ToInt32(field[i, j].tb.Text);
                            }
                            else
                            {
                                // Numbers outside 1 to 9, such as 0 or 12, are wiped from the box
                                // as well as from the cell.
                                field[i, j].valueSet = -1;
                                field[i, j].tb.Foreground = new SolidColorBrush(Colors.Black);
                                field[i, j].tb.Text = "";
                            }
                        }
                        catch
                        {
                            field[i, j].valueSet = -1;
                            field[i, j].tb.Foreground = new SolidColorBrush(Colors.Black);
                            field[i, j].tb.Text = "";
                        }
                    }
                    else
                    {
                        field[i, j].valueSet = -1;
                        field[i, j].tb.Foreground = new SolidColorBrush(Colors.Black);
                        field[i, j].tb.Text = "";
                    }
                }

            }
        }
        /// <summary>
        /// In either free-form mode, a right click takes the clicked cell out of its block and
        /// whitens it, so the cell can be painted again.
        /// </summary>
        private void Tb_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox)
            {
                if (modifyFreeForm || defFreeForm)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 9; j++)
                        {
                            if (sender == field[i, j].tb)
                            {
                                field[i, j].tb.Background = new SolidColorBrush(Colors.White);
                                // The block reference is cleared only when Remove found the cell,
                                // keeping the reference and the block list in step.
                                if (field[i, j].block != null && field[i, j].block.Remove(field[i, j])) field[i, j].block = null;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// In either free-form mode, a left click on an unassigned cell adds it to the active
        /// block, and a click on an assigned cell makes that cell's block active.
        /// </summary>
        private void Tb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox)
            {
                if (modifyFreeForm || defFreeForm)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 9; j++)
                        {
                            if (sender == field[i, j].tb)
                            {
                                if (field[i, j].block == null)
                                {
                                    // While painting, only blocks 0 to 7 are filled by hand
                                    // because block 8 is filled automatically below; modify mode
                                    // allows block 8 as well, and -1 blocks all adds until a block
                                    // is picked.
                                    if ((actBlock < 8 || modifyFreeForm && actBlock <= 8) && actBlock >= 0)
                                    {
                                        if (gBlock[actBlock].cells.Count < 9)
                                        {
                                            field[i, j].tb.Background = gBlock[actBlock].brush;
                                            field[i, j].block = gBlock[actBlock];
                                            // Add returns false on the ninth cell, so while
                                            // painting, the active block moves to the next one as
                                            // soon as the current one is full; for example the
                                            // ninth click for block 0 makes block 1 active.
                                            if (!gBlock[actBlock].Add(field[i, j]))
                                                if (!modifyFreeForm)
                                                {
                                                    actBlock++;
                                                    tbActBlock.Background = gBlock[actBlock].brush;
                                                }
                                        }
                                        else MessageBox.Show("Block is complete allready!");
                                    }
                                }
                                else
                                {
                                    // Finds the index of the clicked cell's block so it becomes
                                    // the target of later clicks in modify mode.
                                    for (int k = 0; k < 9; k++)
                                    {
                                        if (field[i, j].block == gBlock[k])
                                        {
                                            actBlock = k;
                                            tbActBlock.Background = gBlock[actBlock].brush;
                                        }
                                    }

                                }
                            }
                        }
                    }

                    // Reached after block 7 fills while painting: 8 × 9 = 72 cells are assigned,
                    // so the 9 white unassigned cells left form block 8.
                    if (actBlock == 8 && !modifyFreeForm)
                    {
                        for (int k = 0; k < 9; k++)
                        {
                            for (int m = 0; m < 9; m++)
                            {
                                // Both a white background and a null block reference are required,
                                // so only unpainted cells are picked up, and at most nine of them
                                // because of the count check.
                                if (field[k, m].tb.Background.ToString() == Colors.White.ToString())
                                {
                                    if (field[k, m].block == null)
                                    {
                                        if (gBlock[actBlock].cells.Count < 9)
                                        {
                                            gBlock[actBlock].Add(field[k, m]);
                                            field[k, m].tb.Background = gBlock[actBlock].brush;
                                            field[k, m].block = gBlock[actBlock];
                                            // Unchecks the free-form menu entry once the automatic
                                            // fill has added a cell, while defFreeForm itself
                                            // stays true.
                                            mnFreeForm.IsChecked = false;
                                        }
                                    }
                                }
                            }
                        }
                        tbActBlock.Visibility = Visibility.Hidden;
                        lbActBlock.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Switches back to 3×3 blocks, leaves both free-form modes and disables the modify menu
        /// entry; InitStandard rebuilds all block lists and references.
        /// </summary>
        private void BtStandard_Click(object sender, RoutedEventArgs e)
        {
            defFreeForm = false;
            modifyFreeForm = false;
            mnStandardForm.IsChecked = true;
            mnFreeForm.IsChecked = false;
            mnModifyFree.IsEnabled = false;

            InitStandard();
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    field[i, j].tb.Background = new SolidColorBrush(Colors.White);
                }
            }

        }

        /// <summary>
        /// Starts painting a new free-form layout from block 0; ignored while a layout is already
        /// being painted.
        /// </summary>
        private void BtFree_Click(object sender, RoutedEventArgs e)
        {
            if (!defFreeForm)
            {
                mnStandardForm.IsChecked = false;
                mnFreeForm.IsChecked = true;
                modifyFreeForm = false;
                mnModifyFree.IsEnabled = true;
                actBlock = 0;
                defFreeForm = true;

                InitFreeForm();
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        // Nulls every cell's block reference after InitFreeForm emptied the lists,
                        // so every cell counts as unassigned for the click handlers.
                        field[j, i].block = null;
                    }
                }

                // The indicator shows the colour of the block the next click will add to.
                tbActBlock.Background = gBlock[actBlock].brush;
            }
        }

        /// <summary>
        /// Toggles editing of an existing layout; blocks are left as they are, and cells are moved
        /// with right click to remove and left click to add.
        /// </summary>
        private void btModifyClick(object sender, RoutedEventArgs e)
        {
            modifyFreeForm = !modifyFreeForm;
            mnModifyFree.IsChecked = modifyFreeForm;
            lbActBlock.Visibility = Visibility.Visible;
            tbActBlock.Visibility = Visibility.Visible;
            if (modifyFreeForm)
            {
                // With -1 no left click can add a cell until the user clicks a cell of some block
                // to make it active.
                actBlock = -1;
                tbActBlock.Visibility = Visibility.Visible;
                lbActBlock.Visibility = Visibility.Visible;
                // Clearing defFreeForm keeps the automatic fill of block 8 from running during
                // edits.
                defFreeForm = false;
                mnStandardForm.IsChecked = false;
                mnFreeForm.IsChecked = false;
            }
            else
            {
                tbActBlock.Visibility = Visibility.Hidden;
                lbActBlock.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Loads a free-form layout chosen in a file dialog and assigns each listed cell to its
        /// block; after any confirmed dialog, whether or not reading worked, both free-form modes
        /// end and editing is enabled.
        /// </summary>
        private void BtLoadSetting_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Settings (*json)|*.json"; // Filter files by extension
            dlg.Title = "Load free form";
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                if (settings.readJsonData(dlg.FileName))
                {
                    // Empties the block lists first so the loaded coordinates rebuild them from
                    // scratch.
                    InitFreeForm();
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 9; j++)
                        {
                            // Each block entry j gives the x, y grid coordinates of one of its
                            // nine cells, as written by BtSaveSetting_Click.
                            int x = settings.parameter.block[i].field[j].x;
                            int y = settings.parameter.block[i].field[j].y;
                            // Add caps each block at nine cells, and each cell's reference and
                            // colour follow its assigned block.
                            gBlock[i].Add(field[x, y]);
                            field[x, y].block = gBlock[i];
                            field[x, y].tb.Background = gBlock[i].brush;
                        }
                    }
                }
                defFreeForm = false;
                modifyFreeForm = false;
                mnStandardForm.IsChecked = false;
                mnFreeForm.IsChecked = false;
                mnModifyFree.IsChecked = false;
                mnModifyFree.IsEnabled = true;
                tbActBlock.Visibility = Visibility.Hidden;
                lbActBlock.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Writes the current layout to a JSON file by storing, for each block, the grid
        /// coordinates of its cells in list order; nothing is written unless every block has nine
        /// cells.
        /// </summary>
        private void BtSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
             
            int i, j, m, n;
            bool createError = false;
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Settings (*json)|*.json"; // Filter files by extension
            dlg.Title = "Load free form";
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Collect the block definitions
                for (i = 0; i < 9; i++)
                {
                    // An incomplete block sets createError, which stops the write and shows a
                    // message, but the blocks processed so far are still stored in settings.
                    if (gBlock[i].cells.Count == 9)
                    {
                        for (m = 0; m < gBlock[i].cells.Count; m++)
                        {
                            // Searches the whole grid for the cell reference to recover its
                            // coordinates, since cells do not store their own position.
                            for (j = 0; j < 9; j++)
                            {
                                for (n = 0; n < 9; n++)
                                {
                                    // Reference equality finds the one grid slot that holds this
                                    // cell object, so x = j and y = n are its column and row.
                                    if (gBlock[i].cells[m] == field[j, n])
                                    {
                                        settings.parameter.block[i].field[m].x = j;
                                        settings.parameter.block[i].field[m].y = n;

                                    }
                                }
                            }
                        }
                    }
                    else createError = true;
                }
                // Saving only after every block passed the count check means a saved file lists
                // all 81 cell positions.
                if (!createError) settings.writeJsonData(dlg.FileName);
                else MessageBox.Show("Block definitions not complete!");
            }
        }
        #endregion
    }
}
