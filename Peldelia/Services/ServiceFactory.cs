/*
 * Creates a partner service by name from a fixed table that maps "evritra" to EvritraService.
 */
using System;
using System.Collections.Generic;

namespace Peldelia.Services
{
    internal class ServiceFactory
    {
        private static Dictionary<string, Type> SupportedServices = new Dictionary<string, Type>()
        {
            { "evritra", typeof(EvritraService) }
        };

        /// <summary>
        /// The lookup is case-sensitive, so "Evritra" returns null, and each successful call
        /// creates a new instance through its parameterless constructor.
        /// </summary>
        public static IPartnerService GetPartnerService(string serviceName)
        {
            if (!SupportedServices.ContainsKey(serviceName))
            {
                return (null);
            }
            
            return Activator.CreateInstance(SupportedServices[serviceName]) as IPartnerService;
        }
    }
}
