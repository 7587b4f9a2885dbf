#pragma warning disable 1591

namespace Ellalia.Mobile.Droid {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        public partial class Id {
            
            // aapt resource value: 0x7f050000
            public const int contentFrameLayout = 2131034112;
            
            // aapt resource value: 0x7f050001
            public const int content_frame = 2131034113;
            
            // aapt resource value: 0x7f050002
            public const int frame_container = 2131034114;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f060000
            public const int activity_single_fragment = 2131099648;
            
            // aapt resource value: 0x7f060001
            public const int cached_switch_activty_layout = 2131099649;
            
            // aapt resource value: 0x7f060002
            public const int FrameLayout = 2131099650;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public partial class Xml {
            
            // aapt resource value: 0x7f080000
            public const int Empty = 2131230720;
            
            // aapt resource value: 0x7f080001
            public const int xamarin_essentials_fileprovider_file_paths = 2131230721;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}


#pragma warning restore 1591
