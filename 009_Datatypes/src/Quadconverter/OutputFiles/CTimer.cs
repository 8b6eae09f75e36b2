/*
 * Builds the timer transfer file from CReader.devices. Each device with a timer gets an index
 * record, one step record per action of its template, and command records for that action's
 * commands. Template slots become internal IDs through the device's tplToslotIDs and then external
 * IDs through the CConvert tables, so both must be filled before write_timer_txt runs.
 */
using System.Collections.Generic;
using System.Linq;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    class CTimer
    {
        // ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  
        public static int TIMER_MAX = 200;
        // ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  ---  

        public static void write_timer_txt()
        {
            List<string> lines = new List<string>();

            // timer counts devices with has_timer, up to TIMER_MAX. A device with a null template
            // still uses up a place but writes nothing. Each timer device after the limit logs a
            // fatal error and is left out.
            int timer = 0;
            long stepIndex;
            foreach (CDevice device in CReader.devices)
            {
                if (device.has_timer && timer < TIMER_MAX)
                {
                    timer++;
                    if (device.tpl != null)
                    {
                        // timer-index
                        lines.Add(string.Join("|", new string[]
                        {
                            "8115",
                            device.timer_id.ToString(),
                            device.timer_id.ToString(),
                            "0"
                        }));

                        // timer-steps
                        stepIndex = 1;
                        // Step numbers restart at 1 for each device and rise by one per action,
                        // and each command reuses its action's step number. Every lookup through
                        // tplToslotIDs and the CConvert tables uses the indexer, so a slot or ID
                        // missing from them throws KeyNotFoundException.
                        foreach (CAction action in device.tpl.actions)
                        {
                            // timer-steps
                            lines.Add(string.Join("|", new string[]
                            {
                                "8116",
                                device.timer_id.ToString(),
                                stepIndex.ToString(),
                                "\"" + action.text + "\""
                            }));

                            // timer-commands
                            foreach (CActionCmd command in action.actions)
                            {
                                // Ops 0 to 7 set a KO: op+1 is written, so ops 0 and 1 both become
                                // 1 and op 2 becomes 3, and ops 5 and 6 write value 0.0. Ops 8 and
                                // 9 become sequence commands 1 and 2. Ops 10 to 15 become scene
                                // commands 1 to 6. Ops 16 and above copy one KO into another when
                                // a source slot is set, and otherwise write nothing.
                                if (command.op < 8) // set KO value
                                    // timer-commands
                                    lines.Add(string.Join("|", new string[]
                                    {
                                        "8117",
                                        device.timer_id.ToString(),
                                        stepIndex.ToString(),
                                        "1",
                                        (command.op == 1 ? "1" : (command.op + 1).ToString()),
                                        CConvert.internalToExternalKOs[device.tplToslotIDs[command.slot]].ToString(),
                                        command.op == 5 || command.op == 6 ? "0.0" : command.value.ToString()
                                    }));
                                else if (command.op < 10) // sequence
                                    // timer-commands
                                    lines.Add(string.Join("|", new string[]
                                    {
                                        "8117",
                                        device.timer_id.ToString(),
                                        stepIndex.ToString(),
                                        "2",
                                        (command.op - 7).ToString(),
                                        CConvert.internalToExternalSequences[device.tplToslotIDs[command.slot]].ToString()
                                    }));
                                else if (command.op < 16) // scene
                                    // timer-commands
                                    lines.Add(string.Join("|", new string[]
                                    {
                                        "8117",
                                        device.timer_id.ToString(),
                                        stepIndex.ToString(),
                                        "4",
                                        (command.op - 9).ToString(),
                                        CConvert.internalToExternalScenes[device.tplToslotIDs[command.slot]].ToString()
                                    }));
                                else if (command.source != null) // copy value
                                    // timer-commands
                                    lines.Add(string.Join("|", new string[]
                                    {
                                        "8117",
                                        device.timer_id.ToString(),
                                        stepIndex.ToString(),
                                        "1",
                                        "2",
                                        CConvert.internalToExternalKOs[device.tplToslotIDs[command.slot]].ToString(),
                                        CConvert.internalToExternalKOs[device.tplToslotIDs[command.source]].ToString()
                                    }));
                            }
                            stepIndex++;
                        }
                    }
                }
                else if (device.has_timer)
                {
                    // Logged once per extra device, with item ID 0.
                    CLog.logError("Maximum an Zeitschaltuhren überschritten.", CLog.Errortype.fatal, "kfmaxtimers", CLog.Itemtype.timer, 0);
                }
            }

            // Unlike the CSystem files, this path lies under \quadconfig\transfer\.
            CFileIO.writeToFile(lines, "\\quadconfig\\transfer\\timer.txt");
        }


        

    }
}
