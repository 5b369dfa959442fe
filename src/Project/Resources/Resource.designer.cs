namespace BradeTro
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int AOC_webiew = 0x7f080000;
            public const int act_log_img_back_btn = 0x7f080001;
            public const int act_log_txt_title = 0x7f080002;
            public const int act_log_txt_user_name = 0x7f080003;
            public const int act_log_txt_password = 0x7f080004;
            public const int act_log_btn_log = 0x7f080005;
            public const int act_log_btn_register = 0x7f080006;
        }

        public partial class Layout
        {
            public const int bradetro_log_activity_layout = 0x7f0b0000;
            public const int bradetro_web_view_layout = 0x7f0b0001;
        }

        public partial class Mipmap
        {
            public const int icon = 0x7f0d0000;
        }

        public partial class String
        {
            public const int app_name = 0x7f100000;
        }

        public partial class Style
        {
            public const int AppTheme = 0x7f110000;
            public const int MyCustomTheme = 0x7f110001;
        }
    }
}
