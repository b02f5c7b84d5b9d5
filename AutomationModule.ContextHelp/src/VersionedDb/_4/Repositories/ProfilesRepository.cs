/*
 * Creates, reads, updates and deletes the named profiles that belong to an imported script. Every
 * method first swaps the held context for the one its Recreate call returns and then works only on
 * that instance. Reads copy entity rows into FullProfileDescription objects. Callers pass the Id
 * returned by SetUpProfile or by a read into the update and delete methods.
 */
using System.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutomationModule.ContextHelp.GeneralModel;
using AutomationModule.ContextHelp.VersionedDb._4.EntityModels;
using AutomationModule.ContextHelp.VersionedDb._4.Models;

namespace AutomationModule.ContextHelp.VersionedDb._4.Repositories
{
    public class ProfilesRepository : IProfilesRepository
    {
        private AutomationModuleStorageV4 _context;

        public ProfilesRepository(AutomationModuleStorageV4 context)
        {
            _context = context;
        }

        //Create
        public async Task<long> SetUpProfile(ProfileToImport profileToImport, long scriptId)
        {
            _context = _context.Recreate();
            // New profiles start neither default nor favourite, with a fresh Guid in ProfileId and
            // no LastSelectionDate; nothing checks whether the script already has a profile with
            // this name.
            var profile = new Profile
            {
                ImportedScriptId = scriptId,
                Name = profileToImport.Name,
                Content = profileToImport.Content,
                ProfileId = Guid.NewGuid(),
                IsDefault = false,
                IsFavorite = false,
            };

            _context.Profiles.Add(profile);
            await _context.SaveChangesAsync();
            // Id is the store-generated key, filled in by Entity Framework during the save.
            return profile.Id;
        }

        //Update
        public async Task UpdateProfileProperties(long profileId, bool? isDefault = null, bool? isFavorite = null, string name = null, DateTime? lastSelectionDate = null)
        {
            _context = _context.Recreate();
            // The synchronous First throws InvalidOperationException when no profile has this Id,
            // while the read methods return null in that case.
            var allProfiles = _context.Profiles.First(p => p.Id == profileId);
            // Each null argument leaves its column unchanged, so a call such as (5, isFavorite:
            // true) changes only the favourite flag; for the same reason a null lastSelectionDate
            // cannot clear a stored date.
            allProfiles.Name = name ?? allProfiles.Name;
            allProfiles.IsDefault = isDefault ?? allProfiles.IsDefault;
            allProfiles.IsFavorite = isFavorite ?? allProfiles.IsFavorite;
            allProfiles.LastSelectionDate = lastSelectionDate ?? allProfiles.LastSelectionDate;
            await _context.SaveChangesAsync();
        }

        //Read
        public async Task<FullProfileDescription> GetFullProfileDescription(long profileId)
        {
            _context = _context.Recreate();
            var foundProfile = await _context.Profiles.FirstOrDefaultAsync(p => p.Id == profileId);
            if (foundProfile == null)
            {
                return null;
            }

            // LastSelectionDate is not copied, so this result carries null for it.
            return new FullProfileDescription
            {
                Id = foundProfile.Id,
                IsDefault = foundProfile.IsDefault,
                IsFavorite = foundProfile.IsFavorite,
                Content = foundProfile.Content,
                Name = foundProfile.Name,
                ImportedScriptId = foundProfile.ImportedScriptId,
            };
        }

        public async Task<FullProfileDescription> GetProfile(long scriptId, string name)
        {
            _context = _context.Recreate();
            // If two profiles of the script share this name, the query sets no order, so either
            // may come back; LastSelectionDate is not copied here.
            var foundProfile = await _context.Profiles.FirstOrDefaultAsync(p => p.ImportedScriptId == scriptId && p.Name == name);
            if (foundProfile == null)
            {
                return null;
            }

            return new FullProfileDescription
            {
                Id = foundProfile.Id,
                IsDefault = foundProfile.IsDefault,
                IsFavorite = foundProfile.IsFavorite,
                Content = foundProfile.Content,
                Name = foundProfile.Name,
                ImportedScriptId = foundProfile.ImportedScriptId,
            };
        }

        public async Task<List<FullProfileDescription>> GetProfiles(long scriptId)
        {
            _context = _context.Recreate();
            // Rows are loaded first and then mapped in memory; a script with no profiles yields an
            // empty list, not null.
            var allProfiles = await _context.Profiles.Where(p => p.ImportedScriptId == scriptId).ToListAsync();
            return allProfiles.Select(profile => new FullProfileDescription
            {
                Id = profile.Id,
                IsDefault = profile.IsDefault,
                IsFavorite = profile.IsFavorite,
                Content = profile.Content,
                Name = profile.Name,
                ImportedScriptId = profile.ImportedScriptId,
                LastSelectionDate = profile.LastSelectionDate,
            }).ToList();
        }

        //Delete
        public async Task DeleteProfile(long profileId)
        {
            _context = _context.Recreate();
            // The returned count of affected rows decides the outcome: zero means no profile had
            // this Id and becomes a KeyNotFoundException.
            var affected = await _context.RunScriptAsTransaction($"DELETE FROM Profiles WHERE Id = {profileId}");
            if (affected < 1)
            {
                throw new KeyNotFoundException($"Profile with Id {profileId} not found");
            }
        }
    }
}
