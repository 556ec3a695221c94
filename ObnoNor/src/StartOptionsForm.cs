/*
 * Lets the user pick an upgrade mode and a module entry, and reports the choice through read-only
 * properties. On load, the mode radio buttons are set from the dlFirmwareType key in
 * BasicConfig.ini in the application's startup folder. On OK, the chosen mode (1–4) goes into
 * startOptionID and is written back to that key. The combo box text is then sorted by exact match
 * against five string arrays into a GPS platform, a model name and a download type, and
 * DialogResult is set to OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ObnoNor
{
    public partial class StartOptionsForm : Form
    {
        /// <summary>
        /// Set only in okButton_Click, where 1–3 match the first three radio buttons and any other
        /// state gives 4.
        /// </summary>
        public int startOptionID;
        private string parasConfigFilePath;
        public MyEnum.GPSPlatform GpsPlatForm
        {
            get
            {
                return gpsPlatform;
            }
        }
        private MyEnum.GPSPlatform gpsPlatform;

        /// <summary>
        /// Empty until a successful OK; for ALLYSTAR entries only the text before the first
        /// underscore is kept.
        /// </summary>
        public string Model
        {
            get
            {
                return model;
            }
        }
        /// <summary>
        /// Defaults to 1; only "合宙AIR202_ALLYSTAR" sets it to 0.
        /// </summary>
        public int DLType
        {
            get
            {
                return dlType;
            }
        }

   
        private int dlType;

        private string model;

        public StartOptionsForm()
        {
            parasConfigFilePath = string.Empty;
            InitializeComponent();
            dlType = 1;
            model = string.Empty;
            // Entries must equal the combo box items character for character, because Contains
            // compares whole strings; an item found in no array maps to UDF.
            MTKType = new string[] { "应达利5335（展锐8910DM）", "中科微5335（展锐8910DM）", "中科微3335AHD（联芯1501）",
                "中科微MTK6261", "中科微MTK7601", "中科微MTK2518", "中科微MTK6261D", "MTK_MODEL"};
            MTK3335Type = new string[] { "中科微MT3335", "中科微MTK2533", "中科微MTK2502C"};
            UC6226Type = new string[] { "应达利6226（联发科2502）", "中科微6226（联发科2502）" };
            ALLYSTARType = new string[] { "合宙AIR202_ALLYSTAR", "易方达PGS18" };
            GokeType = new string[] { "合宙Air202_GOKE" };
            
        }

        private string[] MTKType;
        private string[] MTK3335Type;
        private string[] UC6226Type;
        private string[] ALLYSTARType;
        private string[] GokeType;

        private void StartOptionsForm_Load(object sender, EventArgs e)
        {
            // The path is set here, so okButton_Click writes to an empty path if Load has not run.
            parasConfigFilePath = Path.Combine(Application.StartupPath, "BasicConfig.ini");//acquire file path
            int dlfirmwareTpye = Convert.ToInt32(CommonFunction.GetAppConfig("dlFirmwareType", parasConfigFilePath));
            
            // Any value other than 1, 2 or 3 selects four-data mode, which is also the designer's
            // default.
            switch (dlfirmwareTpye)
            {
                case 1:
                    singleModeRadioButton.Checked = true;
                    break;
                case 2:
                    twoModeRadioButton.Checked = true;
                    break;
                case 3:
                    threeModeRadioButton.Checked = true;
                    break;
                default:
                    fourModeRadioButton.Checked = true;
                    break;
            }
            
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (singleModeRadioButton.Checked)
            {
                startOptionID = 1;
            }
            else if (twoModeRadioButton.Checked)
            {
                startOptionID = 2;
            }
            else if (threeModeRadioButton.Checked)
            {
                startOptionID = 3;
            }
            else
            {
                startOptionID = 4;
            }

            //将需要传递的信息写入BasicConfig.ini
            CommonFunction.UpdateAppConfig("dlFirmwareType", startOptionID.ToString(), parasConfigFilePath);

            // The mode is already saved at this point, so it persists even if the selection check
            // below rejects the click.
            if (comboBoxToolOptions.SelectedIndex == -1)
            {
                MessageBox.Show("请选择有效的商家名!");
                // Returning without setting DialogResult keeps the dialog open for another try.
                return;
            }

            string model = comboBoxToolOptions.SelectedItem.ToString();
            if (UC6226Type.Contains(model))
            {
                gpsPlatform = MyEnum.GPSPlatform.UC6226;
                this.model = model;
                dlType = 1;
            }
            else if (MTKType.Contains(model))
            {
                gpsPlatform = MyEnum.GPSPlatform.MTK;
                dlType = 1;
                this.model = model;
            }
            else if (MTK3335Type.Contains(model))
            {
                gpsPlatform = MyEnum.GPSPlatform.MT3335;
                this.model = model;
                dlType = 1;
            }
            else if (ALLYSTARType.Contains(model))
            {
                gpsPlatform = MyEnum.GPSPlatform.ALLYSTAR;
                // "合宙AIR202_ALLYSTAR" becomes "合宙AIR202"; "易方达PGS18" has no underscore and stays
                // whole.
                this.model = model.Split(new char[] { '_' })[0];
                if (model.Equals("合宙AIR202_ALLYSTAR"))
                {
                    dlType = 0;
                }
                else
                {
                    dlType = 1;
                }
            }
            else if (GokeType.Contains(model))
            {
                gpsPlatform = MyEnum.GPSPlatform.GOKE;
                this.model = model;
                dlType = 1;
            }
            else
            {
                // model and dlType keep their earlier values here.
                gpsPlatform = MyEnum.GPSPlatform.UDF;
            }

            // In a dialog opened with ShowDialog, setting DialogResult closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
