/*
 * Named key/value preferences kept in memory and persisted through a Command. Set and Remove calls
 * only change the in-memory map and record pending updates and removals; nothing is stored until
 * Save or RemoveAll runs a command. The constructor loads existing values with GetPreference.
 * GetCommand also attaches a handler that serves the three commands from an XML file via
 * SerializeXmlUtil and SerializableHashtable, passed in as a JSON string.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// Shared preferences.
    /// </summary>
    public class SharedPreferences
    {
        /// <summary>
        /// preferenceName.
        /// </summary>
        private string preferenceName;

        /// <summary>
        /// allPreferences
        /// </summary>
        private Dictionary<string, object> allPreferences = new Dictionary<string, object>();

        /// <summary>
        /// The update params.
        /// </summary>
        private Dictionary<string, object> updateParams = new Dictionary<string, object>();

        /// <summary>
        /// The remove params.
        /// </summary>
        private Dictionary<string, object> removeParams = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Ixdalor.Core.Base.Util.SharedPreferences"/> class.
        /// </summary>
        /// <param name="preferenceName">Preference name.</param>
        public SharedPreferences(string preferenceName)
        {
            // The stored name is prefixed, so every command and the XML file name use this
            // prefixed form.
            this.preferenceName = Common.Const.SDKIxdalorName + "-" + preferenceName;

            Command command = GetCommand();
            CommandResult result = command.Execute(Name.GetPreference);
            // With an empty return value the preferences stay an empty map.
            if (!String.IsNullOrEmpty(result.retValue))
            {
                this.allPreferences = JSONUtil.Deserialize(result.retValue);
            }
        }

        private SharedPreferences()
        {
        }

		/// <summary>
		/// Gets the name of the preference.
		/// </summary>
		/// <returns>The preference name.</returns>
		public string GetPreferenceName()
		{
			return this.preferenceName;
		}

        /// <summary>
        /// Gets the int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="name">Name.</param>
        public int GetInt(string name)
        {
            return DicUtil.GetInt(this.allPreferences, name, 0);
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="name">Name.</param>
        public string GetString(string name)
        {
            return DicUtil.GetStr(this.allPreferences, name, String.Empty);
        }

        /// <summary>
        /// Gets the preferences.
        /// </summary>
        /// <returns>The preferences.</returns>
        public Dictionary<string, object> GetPreferences()
        {
            return this.allPreferences;
        }

        /// <summary>
        /// Sets the int.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public void SetInt(string name, int value)
        {
            // Writes go to both the pending updates and the live map, and cancel any earlier
            // pending removal of the same key, so one key is never both updated and removed.
            DicUtil.AddInt(updateParams, name, value);
            DicUtil.AddInt(this.allPreferences, name, value);
            this.removeParams.Remove(name);
        }

        /// <summary>
        /// Sets the string.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public void SetString(string name, string value)
        {
            DicUtil.AddStr(updateParams, name, value);
            DicUtil.AddStr(this.allPreferences, name, value);
            this.removeParams.Remove(name);
        }

        public void Remove(string name)
        {
            this.updateParams.Remove(name);
            this.allPreferences.Remove(name);
            // Records the key for deletion at the next Save and drops any unsaved update of it.
            this.removeParams[name] = String.Empty;
        }

        /// <summary>
        /// Local state is cleared before the command runs, so it is empty even when the command
        /// fails.
        /// </summary>
        public bool RemoveAll()
        {
            this.removeParams.Clear();
            this.allPreferences.Clear();
            this.updateParams.Clear();

            Command command = GetCommand();
            CommandResult result = command.Execute(Name.RemoveAllPreference);
            return result.retCode == 0;
        }

        /// <summary>
        /// Save this instance.
        /// </summary>
        public bool Save()
        {
            // With nothing pending, Save reports success without running a command.
            if (updateParams.Count == 0 && removeParams.Count == 0)
            {
                MLog.d("updateParams and removeParams count is empty");
                return true;
            }

            Command command = GetCommand();
            command.AddParam(Name.updateParams, this.updateParams);
            command.AddParam(Name.removeParams, this.removeParams);
            CommandResult result = command.Execute(Name.SavePreference);

            // Only pending updates are cleared on success; removeParams keeps its keys, so they
            // are sent again with every later Save.
            if (result.retCode == 0)
            {
                this.updateParams.Clear();
            }
            return result.retCode == 0;
        }

        private Command GetCommand()
        {
            Command command = new Command(Name.CmdPreferences);
            command.AddParam(Name.preferenceName, this.preferenceName);
			// The handler reloads the whole preference file on every call, parses the JSON request
			// and dispatches on its callMethod value.
			command.ExecuteInEditor = (jsonString) =>
			{
				// SerializeXmlUtil.Load throws unless running in the editor or a desktop player; a
				// missing or unreadable file gives null and is replaced by an empty table.
				SerializableHashtable allPreferencesHolder = SerializeXmlUtil.Load(this.preferenceName, typeof(SerializableHashtable)) as SerializableHashtable;
				if (allPreferencesHolder == null)
				{
					allPreferencesHolder = new SerializableHashtable();
				}
				Dictionary<string, object> paramMap = JSONUtil.Deserialize(jsonString);
				IDictionary jsonparam = DicUtil.GetDic(paramMap, Name.jsonparam);
				string callMethod = DicUtil.GetStr(jsonparam, Name.callMethod, string.Empty);
				CommandResult result = new CommandResult();

				if(Name.GetPreference.Equals(callMethod))
				{
					// Values read back from the XML file are strings, since SerializableHashtable
					// reads every value as text.
					result.retValue = JSONUtil.Serialize(allPreferencesHolder);
				}
				else if(Name.RemoveAllPreference.Equals(callMethod))
				{
					// All keys clear
					SerializeXmlUtil.Save(preferenceName, new SerializableHashtable());
				}
				else if(Name.SavePreference.Equals(callMethod))
				{
					IDictionary updateParamMap = DicUtil.GetDic(jsonparam, Name.updateParams);
					IDictionary removeParamMap = DicUtil.GetDic(jsonparam, Name.removeParams);

					if (!DicUtil.Exist(updateParamMap) && !DicUtil.Exist(removeParamMap))
					{
						MLog.d("updateParams and removeParams is empty.");
						return Command.DEFAULT_SUCCESS;
					}

					// An updated key is removed and re-added, so it replaces the old value instead
					// of throwing on a duplicate.
					if (updateParamMap != null)
					{
						foreach (object key in updateParamMap.Keys)
						{
							if (allPreferencesHolder.ContainsKey(key))
							{
								allPreferencesHolder.Remove(key);
							}
							allPreferencesHolder.Add(key, updateParamMap[key]);

							if (MLog.isDebugLogEnabled())
							{
								MLog.df("update - {0}={1}", key, updateParamMap[key]);
							}
						}
					}

					// Removals are applied after updates, so a key in both maps ends up deleted.
					if (removeParamMap != null)
					{
						foreach (object key in removeParamMap.Keys)
						{
							allPreferencesHolder.Remove(key);

							if (MLog.isDebugLogEnabled())
							{
								MLog.df("Remove - {0}", key);
							}
						}
					}

					// The whole table is rewritten; a failed write reports return code 9.
					bool saved = SerializeXmlUtil.Save(preferenceName, allPreferencesHolder);
					if (!saved)
					{
						result.retCode = 9;
					}
				}
				return result;
			};
			return command;
        }
    }
}
