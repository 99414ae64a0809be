#pragma warning disable 1591

namespace CalreRel.Droid {
    
    
    /// <summary>
    ///  Helper class used to reference all the resources found in your app. </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public partial class Xml {
            
            // aapt resource value: 0x7f0f0000
            public const int image_share_filepaths = 2131886080;
            
            // aapt resource value: 0x7f0f0001
            public const int standalone_badge = 2131886081;
            
            // aapt resource value: 0x7f0f0002
            public const int standalone_badge_gravity_bottom_end = 2131886082;
            
            // aapt resource value: 0x7f0f0003
            public const int standalone_badge_gravity_bottom_start = 2131886083;
            
            // aapt resource value: 0x7f0f0004
            public const int standalone_badge_gravity_top_start = 2131886084;
            
            // aapt resource value: 0x7f0f0005
            public const int standalone_badge_offset = 2131886085;
            
            // aapt resource value: 0x7f0f0006
            public const int xamarin_essentials_fileprovider_file_paths = 2131886086;
            
            static Xml() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
