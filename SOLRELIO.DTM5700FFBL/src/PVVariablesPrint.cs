/*
 * Reads a process variable for printing and works out the unit text that goes with it. Read sends
 * the items from GetItemsToRead in one asynchronous read, and its callback stores the variable's
 * value through SetValue and then resolves _Unit from the unit result. Plain unit codes are turned
 * into text through the device configuration and the resource provider. Special codes 255 and 253
 * follow a chain of variable and enumeration definitions, and some of these cases start a further
 * read that the callback waits on until it completes. Only after the unit is settled does the
 * callback set _Status and pass it to the caller.
 */
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Print item that fills both the value and the unit of the variable in _VariableDefinition
    /// from one device read.
    /// </summary>
    public class PVVariablesPrint : PrintItem
    {
        #region construction
        public PVVariablesPrint(string name, DeviceDTMBase dtm, ILogger logger)
            : base(name, dtm, logger)
        {
            // The logger is also kept in _Log, which the error path in Read writes to.
            _Log = logger;
        }
        #endregion

        #region override public methods implementation
        /// <summary>
        /// The nested reads below set _Unit in their own callbacks. They are waited for, so callback
        /// reports the status with the unit set.
        /// </summary>
        public override void Read(PrintItemReadDelegate callback)
        {

            // With no DTM nothing is read and the callback is not called.
            if (_Dtm == null)
            {
                 _Log.Error("PVVariablesPrint :: Read : DTM is null ",   LogType.Application);
                return;
            }
            // This collection is reused: the nested reads further down clear it and fill it with a
            // single special-unit item.
            ItemCollection itemsToPrint = GetItemsToRead();

            // Online devices are read from the cache and all others in offline mode, and the same
            // context is passed to every nested read.
            var operationMode = _Dtm.ConnectionStatus == CommunicationStatus.Online ? OperationMode.Cache : OperationMode.Offline;
            OperationContext operationContext = new OperationContext
            {
                Priority = Priorities.Event,
                OperationMode = operationMode
            };

            _Dtm.ReadAsync(operationContext, itemsToPrint, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                // Without a device or a result collection nothing is set, but the status is still
                // reported at the end of the callback.
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Count >= 0 && _Device != null)
                {
                    var results = readResponse.ResultCollection;

                    if (_VariableDefinition != null)
                    {
                        // The value is the result whose name equals the variable's name, and a
                        // missing or null result leaves the value unchanged.
                        ItemValueResult ivbresult = results.Where(R => R.Name.Equals(_VariableDefinition.Name)).FirstOrDefault();

                        if (ivbresult != null && ivbresult.Value != null)
                        {
                            SetValue(ivbresult.Value.ToString());
                        }

                        // The variable's Unit holds the name of another variable whose value is
                        // the unit code.
                        ItemValueResult udResult = results.Where(R => R.Name.Equals(_VariableDefinition.Unit)).FirstOrDefault();
                        if (udResult != null && udResult.Value != null)
                        {
                            // Codes 255 and 253 mark a special unit whose text is found through
                            // further definitions, and any other code is looked up directly in the
                            // else branch.
                            if ((udResult.Value.ToString() == "255") || (udResult.Value.ToString() == "253"))//Special units
                            {
                                if (string.IsNullOrEmpty(udResult.Value.ToString()))
                                {
                                    _Unit = "Special";
                                }
                                // Through SpecialUnit, the unit variable's definition names the
                                // variable that carries the special unit, and that variable must
                                // also be present in the first read's results.
                                VariableDefinition SpecialPVVar = _Device.GetVariableDefinition(_VariableDefinition.Unit);
                                if (SpecialPVVar != null && SpecialPVVar.SpecialUnit != null)
                                {
                                    ItemValueResult suResult = results.Where(R => R.Name.Equals(SpecialPVVar.SpecialUnit)).FirstOrDefault();
                                    if (suResult != null && suResult.Value != null)
                                    {
                                        var suvar = _Device.GetVariableDefinition(SpecialPVVar.SpecialUnit);
                                        if (SpecialPVVar != null)
                                        {
                                            // For these three cutoff variables the special unit
                                            // variable is read again from the device, and its
                                            // value becomes the unit text.
                                            if(_VariableDefinition.Name.ToString() == "MFLOW_LOW_CUTOFF" || _VariableDefinition.Name.ToString() == "VFLOW_LOW_CUTOFF" || _VariableDefinition.Name.ToString() == "GSV_CUTOFF")
                                            {
                                                itemsToPrint.Clear();
                                                itemsToPrint.Add(new Item(SpecialPVVar.SpecialUnit));
                                                // WaitOne blocks the outer callback until this read
                                                // has finished and set _Unit, so the status at the
                                                // end is reported with the unit in place.
                                                _Dtm.ReadAsync(operationContext, itemsToPrint, delegate(SOLRELIO.Client.ReadResponse readresponse)
                                                {
                                                    if (readresponse != null && readresponse.ResultCollection != null)
                                                    {
                                                        if (readresponse.ResultCollection.Contains(SpecialPVVar.SpecialUnit) && readresponse.ResultCollection[SpecialPVVar.SpecialUnit].Value != null)
                                                        {
                                                             _Unit = readresponse.ResultCollection[SpecialPVVar.SpecialUnit].Value.ToString();
                                                        }
                                                    }
                                                }).AsyncWaitHandle.WaitOne();
                                            }
                                            else if (!string.IsNullOrEmpty(suvar.Enum))
                                            {
                                                var enumDef = _Device.GetEnumeration(suvar.Enum);
                                                if (enumDef != null)
                                                {
                                                    EnumItemDefinition enumItemDef = null;

                                                    // Worked example: if the special unit value is 2 and
                                                    // the enumeration item for 2 is named X, then X's
                                                    // definition gives a Unit variable Y, and Y's
                                                    // SpecialUnit variable is read to get the text.
                                                    enumItemDef = enumDef.GetItemMatchingValue(suResult.Value.ToString());
                                                    if (enumItemDef != null)
                                                    {
                                                        var carVarDef = _Device.GetVariableDefinition(enumItemDef.Name);
                                                        if (carVarDef != null && !string.IsNullOrEmpty(carVarDef.Unit))
                                                        {
                                                            //Readinf from device 
                                                            var unitVar = _Device.GetVariableDefinition(carVarDef.Unit);
                                                            // If Y is missing or has no SpecialUnit, _Unit is
                                                            // left as it was rather than set to Special.
                                                            if (unitVar != null && !string.IsNullOrEmpty(unitVar.SpecialUnit))
                                                            {
                                                                itemsToPrint.Clear();
                                                                itemsToPrint.Add(new Item(unitVar.SpecialUnit));
                                                                // The callback waits on this read for the same
                                                                // reason as it does on the cutoff read.
                                                                _Dtm.ReadAsync(operationContext, itemsToPrint, delegate(SOLRELIO.Client.ReadResponse readresponse)
                                                                {
                                                                    if (readresponse != null && readresponse.ResultCollection != null)
                                                                    {
                                                                        if (readresponse.ResultCollection.Contains(unitVar.SpecialUnit) && readresponse.ResultCollection[unitVar.SpecialUnit].Value != null)
                                                                        {
                                                                            _Unit = readresponse.ResultCollection[unitVar.SpecialUnit].Value.ToString();
                                                                        }
                                                                    }
                                                                }).AsyncWaitHandle.WaitOne();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Each dead end in the chain, from here outward,
                                                            // falls back to the text Special.
                                                            _Unit = "Special";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        _Unit = "Special";
                                                    }
                                                }
                                                else
                                                {
                                                    _Unit = "Special";
                                                }
                                            }
                                            else
                                            {
                                                _Unit = "Special";
                                            }
                                        }
                                        else
                                        {
                                            _Unit = "Special";
                                        }
                                    }
                                    else
                                    {
                                        _Unit = "Special";
                                    }
                                }
                                else
                                {
                                    _Unit = "Special";
                                }
                            }
                            else
                            {
                                // An ordinary code is parsed to an integer, mapped to a resource
                                // key by the device configuration for this variable, and
                                // translated by the resource provider; a code that does not parse
                                // leaves _Unit unchanged.
                                int _intValue = 0;
                                bool _result = int.TryParse(udResult.Value.ToString(), out _intValue);
                                if (_result == true)
                                {
                                    var _unitValue = _Device.FDADeviceConfiguration.GetUnitText(_VariableDefinition.Name, _intValue);
                                    _Unit = _Device.ResourceProvider.GetString(_unitValue);
                                }
                            }
                        }
                        else if (udResult == null || udResult.Value == null)
                        {
                            // With no unit result at all, _Unit takes the current Value text.
                            _Unit = Value;
                        }
                    }
                }
                // A missing response is reported as Bad; otherwise the response status is passed
                // on, even when the guard skipped all processing.
                _Status = readResponse != null ? readResponse.Status : StatusCode.Bad;
                callback(_Status);
            });
        }
        #endregion
    }
}
