using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SOLRELIO.Common;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The view a frame's function call opens: About, or Parameterize in a mode and with a menu.
    /// The business object hands it to the user interface as XML (GetDTMData).
    /// </summary>
    [Serializable]
    public class ActiveXViewDefinition
    {
        public string ApplicationID { get; set; }
        public OperationMode Mode { get; set; }
        public string Menu { get; set; }

        /// <summary>
        /// The view of an FDT function call, which names its application by its applicationId
        /// attribute (fdtAbout, fdtOnlineParameterize, fdtOfflineParameterize); null for another
        /// application or text that is no function call.
        /// </summary>
        public static ActiveXViewDefinition FromFunctionCall(string functionCall)
        {
            XAttribute application;
            if (string.IsNullOrEmpty(functionCall))
            {
                return null;
            }
            try
            {
                application = XDocument.Parse(functionCall).Descendants().Attributes("applicationId").FirstOrDefault();
            }
            catch (XmlException)
            {
                return null;
            }
            switch (application == null ? null : application.Value)
            {
                case "fdtAbout":
                    return new ActiveXViewDefinition { ApplicationID = "About", Mode = OperationMode.Offline, Menu = string.Empty };
                case "fdtOnlineParameterize":
                    return new ActiveXViewDefinition { ApplicationID = "Parameterize", Mode = OperationMode.Online, Menu = "MainMenuGroup" };
                case "fdtOfflineParameterize":
                    return new ActiveXViewDefinition { ApplicationID = "Parameterize", Mode = OperationMode.Offline, Menu = "MainMenuGroup" };
                default:
                    return null;
            }
        }
    }
}
