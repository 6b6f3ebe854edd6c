namespace EventUtility
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// DataGridViewProgressCell
    /// </summary>
    internal class DataGridViewProgressCell : DataGridViewImageCell
    {
        /// <summary>
        /// emptyImage
        /// </summary>
        private static Image emptyImage;

        /// <summary>
        /// _ProgressBarColor
        /// </summary>
        private Color _ProgressBarColor;

        /// <summary>
        /// _ProgressBar is a color
        /// </summary>
        public Color ProgressBarColor
        {
            get { return _ProgressBarColor; }
            set { _ProgressBarColor = value; }
        }

        /// <summary>
        /// to initialize emptyImage
        /// </summary>
        static DataGridViewProgressCell()
        {
            // Create an empty image
            emptyImage = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// initialize ValueType
        /// </summary>
        public DataGridViewProgressCell()
        {
            // Set the value type to be an Int32
            this.ValueType = typeof(int);
        }

        /// <summary>
        /// Return empty image null
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="rowIndex">row index</param>
        /// <param name="cellStyle">cell Style</param>
        /// <param name="valueTypeConverter">Type Converter</param>
        /// <param name="formattedValueTypeConverter">Value Type Converter</param>
        /// <param name="context">Data Grid View Data Errors</param>
        /// <returns>empty image</returns>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Return empty image so we can see the background
            return emptyImage;
        }

        /// <summary>
        /// progress when it has been changed and progress status
        /// </summary>
        /// <param name="g">filling all set pixels</param>
        /// <param name="clipBounds">cell row, datacell, header and area to repaint</param>
        /// <param name="cellBounds">changed Cell</param>
        /// <param name="rowIndex">index of row changed cell</param>
        /// <param name="cellState">new cell state</param>
        /// <param name="value">new cell value</param>
        /// <param name="formattedValue">formated value</param>
        /// <param name="errorText">message</param>
        /// <param name="cellStyle">visual appearance of a datagridviewcell</param>
        /// <param name="advancedBorderStyle">border lines of cells</param>
        /// <param name="paintParts">painted Cell</param>
        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Convert.ToInt16 turns null into 0, so null and zero both paint as 0%. A value
            // outside the Int16 range throws OverflowException here, before any drawing.
            if (Convert.ToInt16(value) == 0 || value == null)
            {
                value = 0;
            }

            // The same number feeds both the bar and the label. For example, 45 gives a percentage
            // of 0.45 and the text "45%".
            int progressVal = Convert.ToInt32(value);
            float percentage = ((float)progressVal / 100f); // Need to convert to float before division; otherwise C# returns int which is 0 for anything but 100%.

            // Brushes are made on each paint and disposed at the end of this method.
            Brush backColorBrush = new SolidBrush(cellStyle.BackColor);
            Brush foreColorBrush = new SolidBrush(cellStyle.ForeColor);
            Brush blackTextBrush = new SolidBrush(Color.Black);
            Brush progressBarColorBrush = new SolidBrush(_ProgressBarColor);
            Brush selectionForeColorBrush = new SolidBrush(cellStyle.SelectionForeColor);

            // Calls the base class method to paint the default cell appearance.
            base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~(DataGridViewPaintParts.ContentForeground));

            float textStartPointX = cellBounds.X;
            float textStartPointY = cellBounds.Y;

            float textLength, textHeight;
            // The measured width and height of the label, such as "45%", are used below to place
            // it inside the cell.
            Size s = TextRenderer.MeasureText(progressVal.ToString() + "%", cellStyle.Font);
            textLength = s.Width;
            textHeight = TextRenderer.MeasureText(progressVal.ToString() + "%", cellStyle.Font).Height;

            // Alignment is matched by its enum name. NotSet, or any name not listed, leaves the
            // text at the cell's top-left corner.
            if (cellStyle.Alignment.ToString() == "BottomCenter")
            {
                // Width / 2 is integer division before the float subtraction. For example, X=0,
                // Width=101 and a text width of 30 gives 50 - 15 = 35.
                textStartPointX = cellBounds.X + (cellBounds.Width / 2) - (textLength / 2);
                textStartPointY = cellBounds.Y + cellBounds.Height - textHeight;
            }
            else if (cellStyle.Alignment.ToString() == "BottomLeft")
            {
                textStartPointX = cellBounds.X;
                textStartPointY = cellBounds.Y + cellBounds.Height - textHeight;
            }
            else if (cellStyle.Alignment.ToString() == "BottomRight")
            {
                textStartPointX = cellBounds.X + cellBounds.Width - textLength;
                textStartPointY = cellBounds.Y + cellBounds.Height - textHeight;
            }
            else if (cellStyle.Alignment.ToString() == "MiddleCenter")
            {

                textStartPointX = cellBounds.X + (cellBounds.Width / 2) - (textLength / 2);
                textStartPointY = cellBounds.Y + (cellBounds.Height / 2) - (textHeight / 2);
            }
            else if (cellStyle.Alignment.ToString() == "MiddleLeft")
            {
                textStartPointX = cellBounds.X;
                textStartPointY = cellBounds.Y + (cellBounds.Height / 2) - (textHeight / 2);
            }
            else if (cellStyle.Alignment.ToString() == "MiddleRight")
            {
                textStartPointX = cellBounds.X + cellBounds.Width - textLength;
                textStartPointY = cellBounds.Y + (cellBounds.Height / 2) - (textHeight / 2);
            }
            else if (cellStyle.Alignment.ToString() == "TopCenter")
            {
                textStartPointX = cellBounds.X + (cellBounds.Width / 2) - (textLength / 2);
                textStartPointY = cellBounds.Y;
            }
            else if (cellStyle.Alignment.ToString() == "TopLeft")
            {
                textStartPointX = cellBounds.X;
                textStartPointY = cellBounds.Y;
            }
            else if (cellStyle.Alignment.ToString() == "TopRight")
            {
                textStartPointX = cellBounds.X + cellBounds.Width - textLength;
                textStartPointY = cellBounds.Y;
            }

            // The bar starts 2 px inside the cell and is 5 px shorter than it. Its width is
            // percentage * width * 0.8, so 100% fills only 80% of the cell: 50% of a 200 px cell
            // gives 80 px. Negative values draw no bar.
            if (percentage >= 0.0)
            {
                // progress bar color
                g.FillRectangle(progressBarColorBrush, new
                Rectangle(cellBounds.X + 2, cellBounds.Y + 2, Convert.ToInt32((percentage * cellBounds.Width) * 0.8), (cellBounds.Height - 5)));

                // Text over a partly filled bar is black. At exactly 0%, or at 100% and above, it
                // uses the cell's fore color.
                if (percentage > 0.0 && percentage < 1.0)
                {
                    g.DrawString(progressVal.ToString() + "%", cellStyle.Font, blackTextBrush, textStartPointX, textStartPointY);
                }
                else
                {
                    g.DrawString(progressVal.ToString() + "%", cellStyle.Font, foreColorBrush, textStartPointX, textStartPointY);
                }
            }
            else
            {
                // For negative values, the current row's label takes the selection fore color.
                if (this.DataGridView.CurrentRow.Index == rowIndex)
                {
                    g.DrawString(progressVal.ToString() + "%", cellStyle.Font, selectionForeColorBrush, textStartPointX, textStartPointY);
                }
                else
                {
                    g.DrawString(progressVal.ToString() + "%", cellStyle.Font, foreColorBrush, textStartPointX, textStartPointY);
                }
            }

            backColorBrush.Dispose();
            foreColorBrush.Dispose();
            blackTextBrush.Dispose();
            progressBarColorBrush.Dispose();
            selectionForeColorBrush.Dispose();
        }

        /// <summary>
        /// clone cell collection
        /// </summary>
        /// <returns>clone cell view</returns>
        public override object Clone()
        {
            // The grid copies the column's template cell for new rows. The custom bar color is set
            // on the clone here so copied cells keep it.
            DataGridViewProgressCell progressCell = base.Clone() as DataGridViewProgressCell;
            if (progressCell != null)
            {
                progressCell.ProgressBarColor = this.ProgressBarColor;
            }
            return progressCell;
        }

        /// <summary>
        /// color of progress bar
        /// </summary>
        /// <param name="rowIndex">index of row where x y corrdinate and row stores</param>
        /// <param name="value">value corrdinate</param>
        internal void SetProgressBarColor(int rowIndex, Color value)
        {
            this.ProgressBarColor = value;
        }
    }
}
