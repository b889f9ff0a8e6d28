/*
 * Holds the variables this client reports to the ada service: ClientName, preset to the machine
 * name, and Forward, which starts empty. SettingsManager sends all of them.
 */
using System;
using System.Collections.Generic;
using ADAShared.Objects;

namespace ADA.Connections
{
    public class RemoteSettings
    {
        public List<Variable> Variables = new List<Variable>();

        public RemoteSettings()
        {
            Variable clientName = new Variable();
            clientName.Name = "ClientName";
            clientName.Value = Environment.MachineName;
            Variables.Add(clientName);
            Variable forward = new Variable();
            forward.Name = "Forward";
            Variables.Add(forward);
        }

        public Variable VariablesGet(string name)
        {
            // Returns the first variable with exactly that name, or null when none matches.
            return Variables.Find(v => v.Name == name);
        }
    }
}
