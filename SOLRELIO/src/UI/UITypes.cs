using System.Collections.Generic;
using System.Globalization;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>The buttons a user dialog offers.</summary>
    public enum MessageButtons
    {
        OK
    }

    public enum MessageType
    {
        Information
    }

    /// <summary>The button a dialog answers with when the user just confirms it.</summary>
    public enum MessageDefault
    {
        Button1,
        Button2,
        Button3,
        Button4
    }

    /// <summary>The button the user chose, by its place in the dialog.</summary>
    public enum MessageBoxResult
    {
        Button1,
        Button2,
        Button3,
        Button4
    }

    /// <summary>The frame's user levels, numbered as the frame numbers them.</summary>
    public enum UserLevel
    {
        OBSERVER
    }

    public delegate void ResultCallback(bool result);

    /// <summary>A view asks its host to close it.</summary>
    public delegate void CloseEventDelegate(object sender);

    /// <summary>A page of a method wizard.</summary>
    public interface IMethodPage
    {
        Configuration.ControlDefinition PageDefinition { get; }
    }

    public static class SOLRELIOUtility
    {
        /// <summary>The value as a float in the format string, or empty when it is not a number.</summary>
        public static string FormatFloat(object value, string formatString, ILogger logger)
        {
            double number;
            if (value == null || !double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                logger.Error(string.Format("SOLRELIOUtility::FormatFloat: {0} is not a number", value), LogType.FileOnly);
                return string.Empty;
            }
            return ((float)number).ToString(formatString, CultureInfo.CurrentCulture);
        }
    }
}
