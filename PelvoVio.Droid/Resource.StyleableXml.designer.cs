#pragma warning disable 1591

namespace PelvoVio.Droid {
    
    
    /// <summary>
    ///  The Designer class that is used to store references to resources
    ///  that are compiled within the application.
    ///  
    ///  This file will be updated any time this project is compiled.
    /// </summary>
    public partial class Resource {
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public partial class Xml {
            
            public const int file_paths = 2131755008;
            
            public const int image_share_filepaths = 2131755009;
            
            public const int standalone_badge = 2131755010;
            
            public const int standalone_badge_gravity_bottom_end = 2131755011;
            
            public const int standalone_badge_gravity_bottom_start = 2131755012;
            
            public const int standalone_badge_gravity_top_start = 2131755013;
            
            public const int standalone_badge_offset = 2131755014;
            
            public const int xamarin_essentials_fileprovider_file_paths = 2131755015;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
