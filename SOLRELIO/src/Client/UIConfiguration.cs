/*
 * Looks up named UI definitions in the configuration held by the base Configuration class: widget
 * definitions come from the widgetSection section, and menu group definitions from the
 * navigationSection section. Each lookup logs an error and returns null if the section is missing,
 * if no element has that name, or if the element is not the expected definition type, so callers
 * must check for null.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.Client
{
    public class UIConfiguration : Configuration.Configuration
    {
      
        /// <summary>
        /// Section names passed to the base class GetSection; they must match the section names in
        /// the loaded configuration.
        /// </summary>
        private const string WIDGET_SECTION = "widgetSection";
        private const string NAVIGATION_SECTION = "navigationSection";

        public UIConfiguration(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
        }

        public ControlDefinition GetWidgetDefinition(string name)
        {
            ControlDefinition controlDefinition = null;
            // A null or empty name is rejected before any section lookup and yields null.
            if (String.IsNullOrEmpty(name))
            {
                _Log.Error("DeviceConfiguration::GetWidgetDefinition: GetWidget Definition is failed. Widget name is Empty or Null", LogType.Application);
                return controlDefinition;
            }
            Section widgetSection = GetSection(WIDGET_SECTION);
            if (widgetSection == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetWidgetDefinition: GetWidget Definition is failed. Unable to find the section {0} in UI Configuration File", WIDGET_SECTION), LogType.Application);
                return controlDefinition ;
            }

            // The as cast treats an element of another type like a missing one: both give null and
            // the same error.
            controlDefinition = widgetSection.GetElement(name) as ControlDefinition;
            if (controlDefinition == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetWidgetDefinition: GetWidget Definition is failed. Unable to find the widget {0} in UI Configuration File", name), LogType.Application);
            }

            return controlDefinition;


        }

        /// <summary>
        /// With no argument this looks up MainMenuGroup; unlike GetWidgetDefinition, the name is
        /// not checked for null or empty before GetElement.
        /// </summary>
        public MenuGroupDefinition GetMenuGroupDefinition(string name = "MainMenuGroup")
        {
            MenuGroupDefinition menuGroupDefinition = null;
            Section navigationSection = GetSection(NAVIGATION_SECTION);
            if (navigationSection == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetMenuGroupDefinition: Get MenuGroupDefinition Definition is failed. Unable to find the section {0} in the UI Configuration File", NAVIGATION_SECTION), LogType.Application);
                return menuGroupDefinition;
            }
            menuGroupDefinition = navigationSection.GetElement(name) as MenuGroupDefinition;
            if (menuGroupDefinition == null)
            {
                _Log.Error(String.Format("DeviceConfiguration::GetMenuGroupDefinition: Get MenuGroupDefinition Definition is failed. Unable to find the menu group {0} in UI Configuration File", name), LogType.Application);
            }

            return menuGroupDefinition;
        }

        

    }
}
