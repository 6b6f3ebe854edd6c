namespace EventUtility
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// CalendarEditingControl
    /// </summary>
    public class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        /// <summary>
        /// contains cell and rows view
        /// </summary>
        private DataGridView dataGridView;

        /// <summary>
        /// validates whether value of row is changed or not
        /// </summary>
        private bool valueChanged = false;

        /// <summary>
        /// index of row
        /// </summary>
        private int rowIndex;

        /// <summary>
        /// format of calender
        /// </summary>
        public CalendarEditingControl()
        {
            this.Format = DateTimePickerFormat.Custom;
        }

        /// <summary>
        /// sets the custom date and time format of the calendar
        /// </summary>
        public object EditingControlFormat
        {
            set
            {
                if (value is string)
                {
                    try
                    {
                        this.CustomFormat = (string)value;

                        string formatType = value as string;
                        if (formatType == "yyyy-MM-dd HH:mm:ss")
                        {
                            this.ShowUpDown = false;
                        }
                        else
                        {
                            this.ShowUpDown = true;
                        }
                    }
                    catch
                    {
                        this.CustomFormat = "yyyy-MM-dd HH:mm:ss";
                    }
                }
            }
        }

        /// <summary>
        ///  value of  the cell in the custom format
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return this.Value.ToString(this.CustomFormat);
            }

            set
            {
                if (value is string)
                {
                    try
                    {
                        this.Value = DateTime.Parse((string)value);
                    }
                    catch
                    {
                        this.Value = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Property : help to detect whether to show the control's minimum date and time or not 
        /// </summary>
        public object EditingControlMinValue
        {
            get
            {
                return MinDate.ToString();
            }

            set
            {
                if (value is string)
                {
                    try
                    {
                        this.MinDate = DateTime.Parse((string)value);
                    }
                    catch (Exception)
                    {
                        this.MinDate = DateTime.Now.AddYears(-100);
                    }
                }
                else if (value is DateTime)
                {
                    try
                    {
                        this.MinDate = (DateTime)value;
                    }
                    catch (Exception)
                    {
                        this.MinDate = DateTime.Now.AddYears(-100);
                    }
                }
            }
        }

        /// <summary>
        /// Property : help to detect whether to show the control's maximum date and time or not
        /// </summary>
        public object EditingControlMaxValue
        {
            get
            {
                return MaxDate.ToString();
            }

            set
            {
                if (value is string)
                {
                    try
                    {
                        this.MaxDate = DateTime.Parse((string)value);
                    }
                    catch (Exception)
                    {
                        this.MaxDate = DateTime.Now.AddYears(100);
                    }
                }
                else if (value is DateTime)
                {
                    try
                    {
                        this.MaxDate = (DateTime)value;
                    }
                    catch (Exception)
                    {
                        this.MaxDate = DateTime.Now.AddYears(100);
                    }
                }
            }
        }

        /// <summary>
        ///  calender in custom format
        /// </summary>
        /// <param name="context">Event logs, eg error, warning,information,success audit,failure audit</param>
        /// <returns>calender value with custom format</returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// cell value with new font style
        /// </summary>
        /// <param name="dataGridViewCellStyle">cell style</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        /// <summary>
        /// property : index of the row that hosts the editing control
        /// </summary>
        public int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }

            set
            {
                rowIndex = value;
            }
        }

        /// <summary>
        /// the keys
        /// </summary>
        /// <param name="key">keyvalue</param>
        /// <param name="dataGridViewWantsInputKey">grid view key</param>
        /// <returns>validate properly</returns>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Let the DateTimePicker handle the keys listed.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
         }

        /// <summary>
        /// prepare calender cell for selection
        /// </summary>
        /// <param name="selectAll">instruction to fill all the pixels or not</param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // no action is required
        }

        /// <summary>
        /// Property : help to detect whether to identify drop down or picker format
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// property: help to detect whether datagrid view is empty or not
        /// </summary>
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return dataGridView;
            }

            set
            {
                dataGridView = value;
            }
        }

        /// <summary>
        /// property : help to detect whether value of cell is changed or not
        /// </summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return valueChanged;
            }

            set
            {
                valueChanged = value;
            }
        }

        /// <summary>
        /// contains cursor of picker
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return base.Cursor;
            }
        }

        /// <summary>
        /// sets value of cell
        /// </summary>
        /// <param name="eventargs">call back whether value of the cell is changed or not</param>
        protected override void OnValueChanged(EventArgs eventargs)
        {
            // Notify the DataGridView that the contents of the cell have changed.
            valueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }
    }
}
