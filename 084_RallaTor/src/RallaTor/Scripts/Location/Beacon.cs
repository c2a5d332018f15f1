/*
 * Holds the selectable server locations from the login config and tracks which one is active.
 * InitLocation reads the list straight out of ConfigManager.ConfigData, so
 * ConfigManager.LoadLoginConfig must already have produced data, and then selects the list's
 * CurrLocation. Selecting a location points LoginModule and VLoginModule at that location's hosts
 * and raises OnSetLocation for listeners.
 */
using System.Collections.Generic;
using Autofac;
using RallaTor.Scripts.Data;
using RallaTor.Scripts.Settings;
using UnityEngine;
using UnityEngine.Events;

namespace RallaTor.Scripts.Location
{
    [System.Serializable]
    public class LocationListModel
    {
        /// <summary>
        /// Index into Locations chosen at start-up; values past the end fall back to the first
        /// entry in SetLocation.
        /// </summary>
        public int CurrLocation;

        public List<LocationModel> Locations;
    }

    [System.Serializable]
    public class LocationModel
    {
        public string ForgetPasswordWebURL;

        public string RegisterWebURL;

        public string taldanexAppId;

        public OrganizationConfig OrganizationConfig;

        public OrganizationConfig RegisterOrganization;
        
        public OrganizationConfig ResetPasswordOrganization;
        
        public CountryCodesConfig CountryCodesConfig;

        public string Location;

        public string Title;

        /// <summary>
        /// Stored as ints and cast to LoginModule's UCHostVersion and UCHostEnvironment enums when
        /// the location is applied; VUCHostEnvironment likewise becomes a UrlManager.VUCHostType.
        /// </summary>
        public int UCHostVersion;

        public int UCHostEnvironment;
        
        public int VUCHostEnvironment;

        public List<string> ThirdPlatLogin = null;
    }

    [Register(Singleton = true)]
    public class LocationManager
    {
        private LocationListModel _locationList;
        /// <summary>
        /// Starts at 0 and is only changed by SetLocation, so it reads 0 until a location has been
        /// applied.
        /// </summary>
        private int _currLocationIndex;
        private LocationModel _currLocation;

        public LocationModel CurrLocation
        {
            get { return _currLocation; }
        }

        public LocationListModel LocationList
        {
            get { return _locationList; }
        }

        public UnityAction<LocationModel> OnSetLocation;

        public void InitLocation()
        {
            LoadLocationConfig();

            // Skips selection when the config has no locations, leaving CurrLocation null.
            if (_locationList != null && _locationList.Locations != null && _locationList.Locations.Count > 0)
            {
                SetLocation(_locationList.CurrLocation);
            }
        }

        public void LoadLocationConfig()
        {
            var configManager = DependencyInjection.Container.Resolve<ConfigManager>();
            _locationList = configManager.ConfigData.Location;
        }

        public void SetLocation(int locationIndex)
        {
            // An index past the end falls back to 0: with 3 locations, SetLocation(5) selects
            // Locations[0].
            if (_locationList.Locations.Count <= locationIndex)
            {
                locationIndex = 0;
            }
            if (_locationList != null && _locationList.Locations != null &&
                _locationList.Locations.Count > locationIndex)
            {
                _currLocationIndex = locationIndex;
                _currLocation = _locationList.Locations[locationIndex];

                if (_currLocation != null)
                {
                    // The casts take the raw ints from JSON, so config values must match each
                    // enum's numbering.
                    PriviZo.Network.Login.LoginModule.Instance.SetUCHost(
                        (PriviZo.Network.Login.LoginModule.UCHostVersion) _currLocation.UCHostVersion,
                        (PriviZo.Network.Login.LoginModule.UCHostEnvironment) _currLocation.UCHostEnvironment);
                    PriviZo.Network.Login.VLoginModule.Instance.VUCEnvironment =
                        (PriviZo.Network.UrlManager.VUCHostType) _currLocation.VUCHostEnvironment;
                    if (OnSetLocation != null)
                        OnSetLocation(_currLocation);
                }
            }
        }

        public LocationModel GetLocationModel(int index)
        {
            if (_locationList != null && _locationList.Locations != null &&
                _locationList.Locations.Count > index)
                return _locationList.Locations[index];

            return null;
        }

        public int GetCurLocationIndex()
        {
            return _currLocationIndex;
        }
    }
}
