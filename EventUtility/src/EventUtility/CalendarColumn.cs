namespace EventUtility
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// CalendarColumn: a DataGridView column of CalendarCell
    /// </summary>
    public class CalendarColumn : DataGridViewColumn
    {
        /// <summary>
        /// every cell of the column is a CalendarCell
        /// </summary>
        public CalendarColumn() : base(new CalendarCell())
        {
        }
    }

    /// <summary>
    /// CalendarCell: a text cell holding a time "yyyy-MM-dd HH:mm:ss", edited in a CalendarEditingControl
    /// </summary>
    public class CalendarCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// format of the time in the cell and in the editing control
        /// </summary>
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// hands the cell's time to the editing control
        /// </summary>
        /// <param name="rowIndex">index of row</param>
        /// <param name="initialFormattedValue">time text of the cell</param>
        /// <param name="dataGridViewCellStyle">cell style</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Mono's DataGridViewTextBoxCell puts a text box in place of the calendar here, and hands the control
            // its DataGridView only after this call (the calendar's OnValueChanged needs it)
            if (Type.GetType("Mono.Runtime") == null)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            }
            CalendarEditingControl ctl = this.DataGridView.EditingControl as CalendarEditingControl;
            ctl.EditingControlDataGridView = this.DataGridView;
            ctl.EditingControlFormat = TimeFormat;
            ctl.EditingControlFormattedValue = initialFormattedValue;
        }

        /// <summary>
        /// type of the editing control
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(CalendarEditingControl);
            }
        }

        /// <summary>
        /// the cell holds the time as text
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }
    }
}
