/*
 * Validates a loaded configuration and reports each problem through ErrorHandler.AddError rather
 * than stopping at the first, so one run can record several violations. The name check walks the
 * SoftwareComponents tree directly. The other checks read the flat ReceiverPorts, SenderPorts and
 * CyclicRunnables lists and the Tasks that MelteViaXml fills, so those must already be populated
 * when DoAllChecks runs.
 */
using MelteVia.Src.Exceptions;
using System;
using System.Collections.Generic;

namespace MelteVia.Src.Data
{
    public class Checker
    {
        private MelteViaXml Data { get; set; }

        public Checker(MelteViaXml data)
        {
            Data = data;
        }

        public void DoAllChecks()
        {
            CheckRunnableNames();
            CheckIfEveryReceiverHasASender();
            CheckThatNotMoreThan31RunnablesPerTask();
            CheckThatOffsetsAreLessThanCycletimes();
        }

        /// <summary>
        /// One name set is shared across all components and all runnable kinds, so an event
        /// runnable and an init runnable with the same name in different components count as
        /// duplicates. ISRCat2 runnables have no Name and take no part in this check.
        /// </summary>
        void CheckRunnableNames()
        {
            HashSet<string> names = new HashSet<string>();
            if (Data.SoftwareComponents != null)
            {
                foreach (SoftwareComponent softwareComponent in Data.SoftwareComponents)
                {
                    if (softwareComponent.CyclicRunnable != null)
                    {
                        foreach (CyclicRunnable cyclicRunnable in softwareComponent.CyclicRunnable)
                        {
                            // Only the empty string counts as no name. An unnamed runnable is
                            // reported but not added to the set, so three unnamed runnables give
                            // three missing-name errors and no duplicate error.
                            if (cyclicRunnable.Name == "")
                            {
                                ErrorHandler.AddError(ErrorNumber.ONE_RUNNABLE_HAS_NO_NAME);
                            }
                            else if (names.Contains(cyclicRunnable.Name))
                            {
                                // The first occurrence stays in the set and each later one raises
                                // its own error, e.g. three runnables named Foo give two errors.
                                ErrorHandler.AddError(ErrorNumber.TWO_RUNNABLES_WITH_SAME_NAME, cyclicRunnable.Name);
                            }
                            else
                            {
                                names.Add(cyclicRunnable.Name);
                            }
                        }
                    }
                    if (softwareComponent.EventRunnable != null)
                    {
                        foreach (EventRunnable eventRunnable in softwareComponent.EventRunnable)
                        {
                            if (eventRunnable.Name == "")
                            {
                                ErrorHandler.AddError(ErrorNumber.ONE_RUNNABLE_HAS_NO_NAME);
                            }
                            else if (names.Contains(eventRunnable.Name))
                            {
                                ErrorHandler.AddError(ErrorNumber.TWO_RUNNABLES_WITH_SAME_NAME, eventRunnable.Name);
                            }
                            else
                            {
                                names.Add(eventRunnable.Name);
                            }
                        }
                    }
                    if (softwareComponent.InitRunnable != null)
                    {
                        if (softwareComponent.InitRunnable.Name == "")
                        {
                            ErrorHandler.AddError(ErrorNumber.ONE_RUNNABLE_HAS_NO_NAME);
                        }
                        else if (names.Contains(softwareComponent.InitRunnable.Name))
                        {
                            ErrorHandler.AddError(ErrorNumber.TWO_RUNNABLES_WITH_SAME_NAME, softwareComponent.InitRunnable.Name);
                        }
                        else
                        {
                            names.Add(softwareComponent.InitRunnable.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matching is by name only, across the whole configuration: a sender of the same name in
        /// any component or runnable satisfies the receiver, whatever its priority or trust.
        /// </summary>
        void CheckIfEveryReceiverHasASender()
        {
            foreach (ReceiverPort receiver in Data.ReceiverPorts)
            {
                if (GetSenderPort(receiver.Name) == null)
                {
                    ErrorHandler.AddError(ErrorNumber.ERROR_HAS_NO_SENDER, receiver.Name);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first sender with the given name, or null, so the check
        /// costs receivers times senders comparisons.
        /// </summary>
        SenderPort GetSenderPort(string name)
        {
            foreach (SenderPort sender in Data.SenderPorts)
            {
                if (sender.Name == name)
                {
                    return sender;
                }
            }
            return null;
        }

        /// <summary>
        /// Tasks holds one entry per priority and trust pair, filled by GenerateTasks. Names are
        /// counted as stored, so a name added twice counts twice.
        /// </summary>
        void CheckThatNotMoreThan31RunnablesPerTask()
        {
            foreach (Task task in Data.Tasks)
            {
                if( task.RunnableNames.Count > 31)
                {
                    // The message gets the priority level and "trusted" or "untrusted", which
                    // identifies which of the eight tasks overflowed; 32 names are enough to
                    // trigger it.
                    ErrorHandler.AddError(ErrorNumber.ERROR_MORE_THAN_31_RUNNABLES_PER_PRIORITYLEVEL, task.Priority.ToString(), task.Trusted?"trusted":"untrusted");
                }
            }
        }

        void CheckThatOffsetsAreLessThanCycletimes()
        {
            foreach (CyclicRunnable runnable in Data.CyclicRunnables)
            {
                // Offset must be strictly below CycleTime, so Offset 10 with CycleTime 10 is an
                // error. Because both are unsigned, a CycleTime of 0 makes every offset fail.
                if (runnable.Offset >= runnable.CycleTime)
                {
                    ErrorHandler.AddError(ErrorNumber.ERROR_OFFSET_IS_LARGER_THAN_CYCLETIME, runnable.Offset.ToString(), runnable.Name, runnable.CycleTime.ToString());
                }
            }
        }
    }
}
