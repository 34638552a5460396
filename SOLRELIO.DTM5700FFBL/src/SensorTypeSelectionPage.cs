/*
 * Shows the sensor type description that matches the device and writes the user's straight or
 * curved choice to SENSOR_CODE_MEASURE. Enter reads the IsStraightTubeSensor feature, which
 * SensorTypeGetFlow requested earlier. It makes one of two static text blocks visible, then
 * enables the widgets and sets the Next button state. OnNext maps the two button items to 0 for
 * curved or 1 for straight, disables the widgets and writes the code. After a successful reply it
 * adds the curved or straight tube page; a write error routes to BadStatusAbortPage.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Sensor Type selection based on the user selection
    /// </summary>
    public class SensorTypeSelectionPage : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SensorTypeSelectionPage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enter event to decide sensor type(straight or cruved) on VK4 or VE4 device
        /// </summary>
        public override void Enter()
        {
            // Controller.Device itself is not checked here, yet it is used for the feature lookup
            // below.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("SensorTypeSelectionPage:OnNext: Controller is Null", LogType.FileOnly);
                return;
            }
            // curvedSensorType holds the straight selection control and sensorTypeSelection holds
            // the curved one; the casts below pair them with straightTubeTextBlock and
            // curvedTubeTextBlock in that order.
            IControl curvedSensorType = Controller.GetControl("sensorType_Straight_Selection_method");
            IControl sensorTypeSelection = Controller.GetControl("sensorType_Curver_Selection_method");

            if (curvedSensorType == null || sensorTypeSelection == null)
            {
                _Log.Error("SensorTypeSelectionPage :: OnNext: Controls are Null", LogType.FileOnly);
                return;
            }
            StaticTextBlock straightTubeTextBlock = curvedSensorType as StaticTextBlock;
            StaticTextBlock curvedTubeTextBlock = sensorTypeSelection as StaticTextBlock;
            // Both controls must cast to StaticTextBlock, because their Visible flag is set
            // through that type below.
            if (straightTubeTextBlock == null || curvedTubeTextBlock == null)
            {
                _Log.Error("SensorTypeSelectionPage :: OnNext: Failed to typecast the controls to StaticTextBlock", LogType.FileOnly);
                return;
            }

             // determine the method description    .
            if (Controller.Device.IsFeatureEnabled("IsStraightTubeSensor"))
            {
                // One description is shown and the other hidden; the feature bit decides which.
                straightTubeTextBlock.Visible = true;
                curvedTubeTextBlock.Visible = false;
            }
            else
            {
                curvedTubeTextBlock.Visible = true;
                straightTubeTextBlock.Visible = false;
            }

            // bypass the 'Next' button
            Wizard.IsWidgetEnabled = true;

            // enable the action buttons
            Wizard.SetActionButtonState(MethodPageButtonState.Next);            
        }

        /// <summary>
        /// Check box change check 
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Starts at curved, so if neither item reads True the device receives 0.
            ushort sensorVal = 0;  // 0 - curved, 1 - straight

            if (Controller == null || Wizard == null)
            {
                _Log.Error("SensorTypeSelectionPage:OnNext: Controller is Null", LogType.FileOnly);
                return;
            }

            // check curved item value
            DataItem curveDataItem =  Controller.GetItem("SensorType_Curved_Btn");            
            // UserValue is compared with "True", the string form of a boolean true.
            if ( curveDataItem != null && curveDataItem.UserValue != null &&  curveDataItem.UserValue.ToString() == "True")
            {
                sensorVal = 0;
            }

            // check straight sensor item value
            DataItem straightDataItem = Controller.GetItem("SensorType_Straight_Btn");            
            // Checked after the curved item, so if both items read True the straight value 1 wins.
            if (straightDataItem != null && straightDataItem.UserValue != null && straightDataItem.UserValue.ToString() == "True")
            {
                sensorVal = 1;
            }
            
            // disable wigets
            Wizard.IsWidgetEnabled = false;

            // create the item value array and pass it for write           
            ItemValueCollection itemValues = new ItemValueCollection();
            // Example: the straight item True and the curved item False give sensorVal 1, which is
            // written here and later selects SensorTypeStraightTubePage.
            itemValues.Add(new ItemValue("SENSOR_CODE_MEASURE", sensorVal));

            // execute the write
            Controller.WriteAsync(new OperationContext(), 
                itemValues, new DeviceWriteCallback(delegate(SOLRELIO.Client.WriteResponse writeresponse)
                {
                    // sensorVal is captured by the callback, so the page chosen after the reply
                    // matches the value that was written.
                    if ((Controller == null) || (Wizard == null))
                    {
                        return;
                    }

                    // check for for Null and a Response code or item failure for any of the writes
                    if ((writeresponse == null) || (writeresponse.ResultCollection == null))
                    {
                        // A null reply returns without calling the callback, and the widgets stay
                        // disabled.
                        _Log.Error("SensorTypeSelectionPage :: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                        return;
                    }

                    // This check passes Status.Code, not the whole Status object, to
                    // StatusCode.IsError.
                    if (StatusCode.IsError(writeresponse.Status.Code))
                    {
                      _Log.Error(String.Format("SensorTypeSelectionPage :: OnNext : Write is Failed : Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);

                        // A rejected write sends the user to the abort page instead of a tube
                        // page.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }                    

                    // on sucess add appropriate page
                    Wizard.AddMethodPage(sensorVal == 0 ? "SensorTypeCurvedTubePage" : "SensorTypeStraightTubePage");
                    // The callback is called once per successful write, after exactly one page has
                    // been added.
                    callback();
                }));
        }
    }    
}
