/*
 * Asset that lists mock Facebook users, with a selected index and a flag to skip mock users. The
 * index setter turns any value past the end of the list into -1. SelectedMockUser returns null for
 * a negative index or an empty list, and otherwise returns the user at that index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Config.Facebook
{
    public class FacebookEditorMockUsersList : ScriptableObject
    {
        /// <summary>
        /// Project path of the asset that holds this list.
        /// </summary>
        public const string FACEBOOK_FAKE_USERS_LIST_ASSET_PATH = "Assets/Resources/Configuration/Facebook/FacebookFakeUsersList.asset";

        [SerializeField]
        private int _selectedMockUserIndex;

        [SerializeField]
        private static FacebookEditorMockUsersList _instance;

        [SerializeField]
        private bool _dontUseMockUser;

        [SerializeField]
        private List<FacebookEditorMockUser> _mockUsers = new List<FacebookEditorMockUser>();
        
        public bool DontUseMockUser
        {
           get { return _dontUseMockUser; }
           set { _dontUseMockUser = value;  }
        }

        public int SelectedFakeUserIndex
        {
            get
            {
                return _selectedMockUserIndex;
            }
            set
            {
                // Only values past the end are rejected: with 3 users, 3 becomes -1 while 2 is
                // kept, and negative values are stored unchanged.
                if (value > _mockUsers.Count - 1)
                {
                    _selectedMockUserIndex = -1;
                }
                else
                {
                    _selectedMockUserIndex = value;
                }
            }
        }
        
        public FacebookEditorMockUser SelectedMockUser
        {
            get
            {
                // A negative index means no user is selected.
                if (_selectedMockUserIndex < 0)
                {
                    return null;
                }
                
                if (_mockUsers == null || _mockUsers.Count == 0)
                {
                    return null;
                }

                return _mockUsers[_selectedMockUserIndex];
            }
        }

        public static FacebookEditorMockUsersList Instance
        {
            get
            {
                return _instance;
            }
        }

        public IList<FacebookEditorMockUser> MockUsers
        {
            get
            {
                return _mockUsers;
            }
        }
    }
}
