/*
 * Maps configured server-type strings to the ServerType enum.
 */
using System;

namespace Ixdalor.Core.SDK
{
    public class ServerConfig
    {
        public enum ServerType
        {
            production,
            sandbox,
            test_service,
            test_sandbox,
            dev_service,
            dev_sandbox,
            invalid
        }

        /// <summary>
        /// Lists only sandbox and production, though the parser accepts every enum name.
        /// </summary>
        public static string[] GetNames()
        {
            return new String[] { "sandbox", "production" };
        }
        public static ServerType getEnvironmentFromString(string serverType)
        {
            // The aliases are checked first: "production" or "prod_service" give production, and
            // "sandbox" or "prod_sandbox" give sandbox. Any other text must equal an enum name
            // exactly, case included, so "invalid" itself maps to ServerType.invalid. A null
            // argument throws NullReferenceException on the first Equals.
            if (serverType.Equals("production") || serverType.Equals("prod_service"))
            {
                return ServerType.production;
            }
            else if (serverType.Equals("sandbox") || serverType.Equals("prod_sandbox"))
            {
                return ServerType.sandbox;
            }
            else
            {
                foreach (ServerType t in Enum.GetValues(typeof(ServerType)))
                {
                    string name = Enum.GetName(typeof(ServerType), t);
                    if (serverType == name)
                    {
                        return t;
                    }
                }
            }

            throw new Exception(serverType + "is not implemented yet.");
        }


    }


}
