/*
 * Contract for a script's named profiles. Creating a profile returns the Id that the update,
 * single-profile read and delete methods take, while the other reads go by script Id. Update
 * arguments left null keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.Models;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public interface IProfilesRepository
    {
        Task<long> SetUpProfile(ProfileToImport profileToImport, long scriptId);
        Task UpdateProfileProperties(long profileId, bool? isDefault = null, bool? isFavorite = null, string name = null, DateTime? lastSelectionDate = null);
        Task<FullProfileDescription> GetFullProfileDescription(long profileId);
        Task<FullProfileDescription> GetProfile(long scriptId, string name);
        Task<List<FullProfileDescription>> GetProfiles(long scriptId);
        Task DeleteProfile(long profileId);

    }
}
