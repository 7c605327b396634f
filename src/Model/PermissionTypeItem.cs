/*
 * A fixed list of permission types that pairs codes 0 to 4 with localized names, for example for a
 * type picker. Each read of PermissionTypes builds a new list and looks the names up again, so
 * changing one returned list does not affect later reads.
 */
using IsFitCommon.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace JalneLix.Model
{
    public class PermissionTypeItem
    {
        /// <summary>
        /// Holds the numeric code 0 to 4; ObjPermission starts nodes of type 0 expanded.
        /// </summary>
        public int Type { set; get; }


        public string Name { get; set; }


        public static List<PermissionTypeItem> PermissionTypes
        {
            get
            {
                return new List<PermissionTypeItem>()
                {
                    new PermissionTypeItem()
                    {
                        // Codes run in order from 0, so a list index equals its Type.
                        Type = 0,
                        Name =IsFitLanguageService.GetString("LNG_CustomKey2385")
                    },
                    new PermissionTypeItem()
                    {
                        Type = 1,
                        Name =IsFitLanguageService.GetString("LNG_CustomKey522")
                    },
                    new PermissionTypeItem()
                    {
                        Type = 2,
                        Name =IsFitLanguageService.GetString("LNG_CustomKey2386")
                    },
                    new PermissionTypeItem()
                    {
                        Type = 3,
                        Name =IsFitLanguageService.GetString("LNG_CustomKey2387")
                    },
                    new PermissionTypeItem()
                    {
                        Type = 4,
                        Name =IsFitLanguageService.GetString("LNG_CustomKey1163")
                    }
                };
            }
        }
    }
}
