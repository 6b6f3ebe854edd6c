using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DxPlay
{
    /// <summary>
    /// The parameters of one general shape. The property grid shows only the first MaxParams
    /// parameters, each under the display name and description the page gave it.
    /// </summary>
    [TypeConverter(typeof(ShapeProperties.ParamConverter))]
    public class ShapeProperties
    {
        /// <summary>
        /// MaxParams stays 0 here, so the grid lists no parameters until it is set.
        /// </summary>
        public ShapeProperties()
        {
        }

        public ShapeProperties(int maxParams,
            string param1, string param1DisplayName, string param1Desc,
            string param2, string param2DisplayName, string param2Desc,
            string param3, string param3DisplayName, string param3Desc,
            string param4, string param4DisplayName, string param4Desc,
            string param5, string param5DisplayName, string param5Desc,
            string param6, string param6DisplayName, string param6Desc,
            string param7, string param7DisplayName, string param7Desc,
            string param8, string param8DisplayName, string param8Desc)
        {
            MaxParams = maxParams;
            Param1 = param1; Param1DisplayName = param1DisplayName; Param1Desc = param1Desc;
            Param2 = param2; Param2DisplayName = param2DisplayName; Param2Desc = param2Desc;
            Param3 = param3; Param3DisplayName = param3DisplayName; Param3Desc = param3Desc;
            Param4 = param4; Param4DisplayName = param4DisplayName; Param4Desc = param4Desc;
            Param5 = param5; Param5DisplayName = param5DisplayName; Param5Desc = param5Desc;
            Param6 = param6; Param6DisplayName = param6DisplayName; Param6Desc = param6Desc;
            Param7 = param7; Param7DisplayName = param7DisplayName; Param7Desc = param7Desc;
            Param8 = param8; Param8DisplayName = param8DisplayName; Param8Desc = param8Desc;
        }

        /// <summary>
        /// This is hidden from the grid and only decides how many ParamN rows appear.
        /// </summary>
        [Browsable(false)] public int MaxParams { get; set; }

        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public string Param6 { get; set; }
        public string Param7 { get; set; }
        public string Param8 { get; set; }

        /// <summary>
        /// These are hidden because they label the ParamN rows rather than being rows themselves.
        /// </summary>
        [Browsable(false)] public string Param1DisplayName { get; set; }
        [Browsable(false)] public string Param2DisplayName { get; set; }
        [Browsable(false)] public string Param3DisplayName { get; set; }
        [Browsable(false)] public string Param4DisplayName { get; set; }
        [Browsable(false)] public string Param5DisplayName { get; set; }
        [Browsable(false)] public string Param6DisplayName { get; set; }
        [Browsable(false)] public string Param7DisplayName { get; set; }
        [Browsable(false)] public string Param8DisplayName { get; set; }

        [Browsable(false)] public string Param1Desc { get; set; }
        [Browsable(false)] public string Param2Desc { get; set; }
        [Browsable(false)] public string Param3Desc { get; set; }
        [Browsable(false)] public string Param4Desc { get; set; }
        [Browsable(false)] public string Param5Desc { get; set; }
        [Browsable(false)] public string Param6Desc { get; set; }
        [Browsable(false)] public string Param7Desc { get; set; }
        [Browsable(false)] public string Param8Desc { get; set; }

        /// <summary>
        /// Lists Param1 to Param{MaxParams}, named and described as the shape says.
        /// </summary>
        private class ParamConverter : TypeConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Returning true makes the grid ask GetProperties for its rows instead of listing
                // the public properties.
                return true;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // The grid's object must be a ShapeProperties, because any other type fails this
                // cast.
                ShapeProperties shape = (ShapeProperties)value;
                // These are read from the type, not through this converter, so the hidden name and
                // description properties are found without recursing.
                PropertyDescriptorCollection all = TypeDescriptor.GetProperties(typeof(ShapeProperties));
                List<PropertyDescriptor> shown = new List<PropertyDescriptor>();
                // MaxParams is capped at 8. For example, 5 lists Param1 to Param5, 12 lists all
                // eight, and 0 or less lists none.
                for (int i = 1; i <= Math.Min(shape.MaxParams, 8); i++)
                {
                    string displayName = (string)all["Param" + i + "DisplayName"].GetValue(shape);
                    string description = (string)all["Param" + i + "Desc"].GetValue(shape);
                    // Each row edits ParamN itself while the grid shows the page's name and
                    // description for it. A null name or description shows as empty text.
                    shown.Add(TypeDescriptor.CreateProperty(typeof(ShapeProperties), all["Param" + i],
                        new DisplayNameAttribute(displayName ?? ""), new DescriptionAttribute(description ?? "")));
                }
                // The attributes filter is not applied here: the rows are exactly Param1 to
                // ParamN, in order.
                return new PropertyDescriptorCollection(shown.ToArray());
            }
        }
    }
}
