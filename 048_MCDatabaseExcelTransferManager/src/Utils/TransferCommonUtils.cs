// Helpers of the Excel transfer: file-lock checks, closing the workbook in Excel, the attribute ids of the id row, and records to and from sheet cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;
using RenroTo.Utils;

namespace MCDatabaseExcelTransferManager.Utils
{
    public static class TransferCommonUtils
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>True when another program holds the file open.</summary>
        public static bool IsFileLocked(this FileInfo fileInfo)
        {
            if (!fileInfo.Exists)
                return false;
            try
            {
                using (fileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>Closes the workbook of that name in the running Excel, saving it first.</summary>
        public static void CloseExcelWorkbook(string workbookName)
        {
            dynamic excel;
            try
            {
                excel = Marshal.GetActiveObject("Excel.Application");
            }
            catch (COMException)
            {
                return;
            }
            foreach (dynamic workbook in excel.Workbooks)
            {
                if (string.Equals((string)workbook.Name, workbookName, StringComparison.OrdinalIgnoreCase))
                {
                    workbook.Close(true);
                    break;
                }
            }
        }

        public static void BringToFront(IntPtr windowHandle)
        {
            SetForegroundWindow(windowHandle);
        }

        /// <summary>The text of an attribute id in the id row of the sheet.</summary>
        public static string EncodeAttributeId(short attributeId)
        {
            return attributeId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The attribute id of a cell of the id row; 0 for an empty or other cell.</summary>
        public static short DecodeAttributeId(string text)
        {
            return short.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out short id) ? id : (short)0;
        }

        public static bool IsGenericList(object value)
        {
            return value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>);
        }

        public static bool IsICollectionType(Type type)
        {
            return type != null && typeof(ICollection).IsAssignableFrom(type);
        }

        /// <summary>The data members of a record (public fields, then read-write properties) by name, in declaration order.</summary>
        public static Dictionary<string, object> DictionaryFromType(this object owner, object record)
        {
            var result = new Dictionary<string, object>();
            if (record == null)
                return result;
            foreach (MemberInfo member in CommonUtils.RecordMembers(record.GetType()))
            {
                result.Add(member.Name, CommonUtils.GetMemberValue(member, record));
            }
            return result;
        }

        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source)
        {
            foreach (KeyValuePair<TKey, TValue> pair in source)
                target[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Sets the data members of a record, in declaration order, from the texts of its sheet cells; null when every cell is empty.
        /// </summary>
        public static object FillValues(object structure, List<string> values)
        {
            if (structure == null || values == null || values.All(string.IsNullOrWhiteSpace))
                return null;
            List<MemberInfo> members = CommonUtils.RecordMembers(structure.GetType()).ToList();
            for (int i = 0; i < members.Count && i < values.Count; i++)
            {
                Type type = members[i] is FieldInfo f ? f.FieldType : ((PropertyInfo)members[i]).PropertyType;
                CommonUtils.SetMemberValue(members[i], structure, Parse(values[i], type));
            }
            return structure;
        }

        /// <summary>A WPF image as a GDI+ bitmap.</summary>
        public static System.Drawing.Bitmap ToBitmap(BitmapImage bitmapImage)
        {
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(stream);
                return new System.Drawing.Bitmap(new System.Drawing.Bitmap(stream));
            }
        }

        private static object Parse(string text, Type type)
        {
            text = text ?? string.Empty;
            if (type == typeof(string))
                return text;
            if (type == typeof(byte[]))
                return Encoding.ASCII.GetBytes(text);
            if (string.IsNullOrWhiteSpace(text))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            return Convert.ChangeType(double.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }
    }
}
