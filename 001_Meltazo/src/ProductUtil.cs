/*
 * Handles two separate jobs: launching a helper program once per endpoint, and a WPF dialog for
 * picking, adding and deleting profile avatar images. The launch is remembered as a flag in an INI
 * file under the common documents folder, so the helper does not run again for that endpoint.
 * ThreadMonitor wraps one process-wide lock that callers elsewhere share through Enter or
 * TryEnter, followed by Exit. The dialog first writes built-in images from resources into a
 * factory folder and makes sure a user folder exists, then lists both folders in a ListBox.
 * ProductInfo.IsUsePngForProfileAvatar decides throughout whether images are PNG, with hover
 * variants, or JPEG.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows;

namespace Meltazo
{
    public class ProductUtil
    {
        /// <summary>
        /// Acts only for the Uoke product and only while the flag for this endpoint is not "1". It
        /// launches CTDM1.exe from the application folder with argument "DM-1", then sets the flag
        /// so later calls for the same endpoint skip the launch. The flag is written after
        /// Util.LaunchProcess returns, and nothing here checks what the launched process did.
        /// </summary>
        public static void RunUokePatch(string AEndpointID)
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Uoke)
            {
                if (CheckIfRunUokePatch(AEndpointID))
                {
                    String lFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CTDM1.exe");
                    Util.LaunchProcess(lFilePath, "DM-1");
                    SetDoNotRunUokePatch(AEndpointID);
                }
            }
        }

        /// <summary>
        /// Defaults to true, so a missing INI file means the helper should run. Otherwise the key
        /// named by the endpoint ID in section "DM-1" decides: "1" gives false, and any other value
        /// gives true, including "0" and the empty default returned for a missing key.
        /// </summary>
        private static bool CheckIfRunUokePatch(string AEndpointID)
        {
            bool result = true;
            string lIniFilename = GetUokePatchFilename();

            if (File.Exists(lIniFilename))
            {
                string lDefault = "";
                string lIniValue = Util.GetIniFileString(lIniFilename, "DM-1", AEndpointID, lDefault);

                result = (lIniValue != "1");
            }

            return result;
        }

        /// <summary>
        /// If the INI file is missing, creates its directory and an empty file written with
        /// Encoding.Unicode before Util.WriteIniFileString stores "1" under the endpoint's key. An
        /// existing file is left as it is and only gets the key written.
        /// </summary>
        private static void SetDoNotRunUokePatch(string AEndpointID)
        {
            string lIniFilename = GetUokePatchFilename();
            if (!File.Exists(lIniFilename))
            {
                string lDirectory = Path.GetDirectoryName(lIniFilename);
                if (!Directory.Exists(lDirectory))
                {
                    Directory.CreateDirectory(lDirectory);
                }
                StreamWriter writeStream = new StreamWriter(lIniFilename, false, System.Text.Encoding.Unicode);
                writeStream.Close();
            }
            Util.WriteIniFileString(lIniFilename, "DM-1", AEndpointID, "1");
        }

        /// <summary>
        /// Both the check and the set call this, so they always read and write the same file. The
        /// path is the common documents special folder, then a fixed subfolder plus the product's
        /// app data folder name, then a fixed INI file name.
        /// </summary>
        private static string GetUokePatchFilename()
        {
            string lDataFolder = Path.Combine(Util.GetSpecialFolder(Util.SpecialFolderCSIDL.CSIDL_COMMON_DOCUMENTS), "Zentrix\\" + ProductInfo.GetAppDataFolderName());
            return Path.Combine(lDataFolder, "USB_VID_041E_PID_322B.ini");
        }
    }

    /// <summary>
    /// Monitor is reentrant, so one thread may enter more than once but must call Exit as many
    /// times. Calling Exit on a thread that does not hold the lock throws
    /// SynchronizationLockException.
    /// </summary>
    internal static class ThreadMonitor
    {
        private static object MonitorObj = new object();

        public static void Enter()
        {
            Monitor.Enter(MonitorObj);
        }

        /// <summary>
        /// timeOut is in milliseconds, and -1 waits indefinitely. Only a true result means the
        /// caller holds the lock and must later call Exit.
        /// </summary>
        public static bool TryEnter(int timeOut) 
        {
            return Monitor.TryEnter(MonitorObj, timeOut);
        }

        public static void Exit()
        {
            Monitor.Exit(MonitorObj);
        }
    }

    public partial class AvatarDialog : Window
    {
		//define the Avatar folder
		private static string UserAvatarFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zentrix\\Shared\\SoundCore\\Avatar\\");
		/// <summary>
		/// Factory images live in a per-product folder and user images in a shared folder, both
		/// under local app data. Both paths end in a separator because file names are appended to
		/// them by plain string concatenation, not Path.Combine.
		/// </summary>
		private static string FactoryAvatarFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Zentrix\" + ProductInfo.GetAppDataFolderName() + @"\avatar\");
        //GUIDs assign to new avatar should black list well-known name.
        private string[] AvatarBlackList = new string[] { "869f2440549e403b9d32378df0c2d329.jpg", "f892c9138bff477595cd9167f20fef33.jpg", "f77050baf0e44bac81173d289f8be9f9.jpg", "5b4f4db221674b93abd95182e2b9c6f2.jpg", "4af172880eb24836a77b8882e00d6900.jpg", "9e91e49f2a8b46a68b1e3b1509740369.jpg", "cf3d08d391f84aefb4cf64c253d5fbdb.jpg" };
        private const string AvatarGameGuid = "869f2440549e403b9d32378df0c2d329.jpg";
        private const string AvatarMovieGuid = "f892c9138bff477595cd9167f20fef33.jpg";
        private const string AvatarMusicGuid = "f77050baf0e44bac81173d289f8be9f9.jpg";
        private const string AvatarMapGuid = "5b4f4db221674b93abd95182e2b9c6f2.jpg";
        private const string AvatarSniperGuid = "4af172880eb24836a77b8882e00d6900.jpg";
        private const string AvatarSwordGuid = "9e91e49f2a8b46a68b1e3b1509740369.jpg";
        private const string AvatarWheelGuid = "cf3d08d391f84aefb4cf64c253d5fbdb.jpg";
        /// <summary>
        /// Index of the list item whose image was last swapped to its hover variant, so the swap
        /// can be undone when another item is selected; -1 means none yet.
        /// </summary>
        private int lastSelected = -1;

        /// <summary>
        /// The folders and factory images must exist before the list is loaded, or the first
        /// opening would show no factory avatars. With nothing selected yet, EnableControlButtons
        /// disables OK and Delete.
        /// </summary>
        public AvatarDialog()
        {
            this.InitializeComponent();
            //create the Avatar folder if not exist
            CheckAndCreateAvatarFolder();
            //load avatar list
            InitializeAvatarList();
            //enable control buttons
            EnableControlButtons();
        }
        /// <summary>
        /// Shows the dialog modally and returns true only when it was accepted through OK with an
        /// item selected. AFilename then receives that item's full path; in every other case it is
        /// left unchanged.
        /// </summary>
        public bool GetAvatarFilename(ref string AFilename)
        {
            if (ShowDialog() == true)
            {
                if (lbAvatars.SelectedIndex >= 0)
                {
                    AFilename = (lbAvatars.SelectedItem as CTAvatarInfo).AvtFilename;
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// Prefers the factory folder when the file exists there. Otherwise it returns the user
        /// folder path without checking that the file exists. For example, "avatar_game.jpg"
        /// resolves to the factory copy once CheckAndCreateAvatarFolder has written it.
        /// </summary>
        public static string GetAvatarFullname(string AAvatarName)
        {
            string lAvatarFullname = FactoryAvatarFolder + AAvatarName;
            if (File.Exists(lAvatarFullname))
                return lAvatarFullname;
            else
                return UserAvatarFolder + AAvatarName;
        }
        /// <summary>
        /// Encodes the WPF image into memory (PNG or BMP) and decodes it as a GDI+ Bitmap. It then
        /// copies that into a second Bitmap, because a Bitmap built from a stream needs the stream
        /// to stay open, and this stream is disposed when the using block ends.
        /// </summary>
        private static Bitmap CreateBitmapFromResource(System.Windows.Media.Imaging.BitmapSource ABmpSource)
        {
			using (MemoryStream stream = new MemoryStream())
			{
                System.Windows.Media.Imaging.BitmapEncoder en; 
				if (ProductInfo.IsUsePngForProfileAvatar())
                    en = new System.Windows.Media.Imaging.PngBitmapEncoder();
                else
					en = new System.Windows.Media.Imaging.BmpBitmapEncoder();

				en.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(ABmpSource));
				en.Save(stream);
                Bitmap lImgSrc = new Bitmap(stream);
                Bitmap lImgDst = new Bitmap(lImgSrc);
                lImgSrc.Dispose();
                return lImgDst;
            }
        }
        /// <summary>
        /// Writes the image only when the file is missing, so an existing factory image is never
        /// replaced, even if the resource changes. A resource that is not found writes nothing. PNG
        /// mode saves with Bitmap.Save; JPEG mode goes through CopyBitmapToJPG.
        /// </summary>
        private static void CheckAndCreateFactoryAvatar(string AResourceName, string AAvatarName)
        {
            string lAvatar = FactoryAvatarFolder + AAvatarName;

            if (!File.Exists(lAvatar))
            {
                if (!Directory.Exists(FactoryAvatarFolder))
                {
                    Directory.CreateDirectory(FactoryAvatarFolder);
                }
                var lResourceImage = MeltazoUtil.GetResourceImageBrush(AResourceName);
                if(lResourceImage != null)
                {
                    var lBmpImage = CreateBitmapFromResource((System.Windows.Media.Imaging.BitmapSource)lResourceImage);
                    if(ProductInfo.IsUsePngForProfileAvatar())
                    {
                        lBmpImage.Save(lAvatar);
                    }
                    else
						CopyBitmapToJPG(lBmpImage, lAvatar);
                }
            }
        }
        /// <summary>
        /// Returns at once for HunterAnalog, so neither folder is created for that product. PNG
        /// mode writes nine base images plus nine "_over" hover images, while JPEG mode writes only
        /// the nine base images.
        /// </summary>
        public static void CheckAndCreateAvatarFolder()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                return;

            //create the Factory Avatar folder if not exist
            if(ProductInfo.IsUsePngForProfileAvatar())
            {
                CheckAndCreateFactoryAvatar("ImageAvatarDefault", "avatar_default.png");
                CheckAndCreateFactoryAvatar("ImageAvatarCustom", "avatar_custom.png");
                CheckAndCreateFactoryAvatar("ImageAvatarGame", "avatar_game.png");
                CheckAndCreateFactoryAvatar("ImageAvatarMap", "avatar_map.png");
                CheckAndCreateFactoryAvatar("ImageAvatarMovie", "avatar_movie.png");
                CheckAndCreateFactoryAvatar("ImageAvatarMusic", "avatar_music.png");
                CheckAndCreateFactoryAvatar("ImageAvatarSniper", "avatar_sniper.png");
                CheckAndCreateFactoryAvatar("ImageAvatarSword", "avatar_sword.png");
                CheckAndCreateFactoryAvatar("ImageAvatarWheel", "avatar_wheel.png");
                CheckAndCreateFactoryAvatar("ImageAvatarDefaultOver", "avatar_default_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarCustomOver", "avatar_custom_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarGameOver", "avatar_game_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarMapOver", "avatar_map_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarMovieOver", "avatar_movie_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarMusicOver", "avatar_music_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarSniperOver", "avatar_sniper_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarSwordOver", "avatar_sword_over.png");
                CheckAndCreateFactoryAvatar("ImageAvatarWheelOver", "avatar_wheel_over.png");
            }
            else
            {
                CheckAndCreateFactoryAvatar("ImageAvatarDefault", "avatar_default.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarCustom", "avatar_custom.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarGame", "avatar_game.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarMap", "avatar_map.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarMovie", "avatar_movie.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarMusic", "avatar_music.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarSniper", "avatar_sniper.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarSword", "avatar_sword.jpg");
                CheckAndCreateFactoryAvatar("ImageAvatarWheel", "avatar_wheel.jpg");
            }

            //create the User Avatar folder if not exist
            if (!Directory.Exists(UserAvatarFolder))
            {
                Directory.CreateDirectory(UserAvatarFolder);
            }
        }
        /// <summary>
        /// Factory avatars are added first, so they always come before user avatars in the list.
        /// </summary>
        public void InitializeAvatarList()
        {
            //clear the ListBox
            lbAvatars.Items.Clear();
            //add factory avatar list
            AddToAvatarList(FactoryAvatarFolder,true);
            //add user avatar list
            AddToAvatarList(UserAvatarFolder,false);
        }
        /// <summary>
        /// Loading with BitmapCacheOption.OnLoad reads the whole image at once instead of keeping
        /// the file open, so a user avatar can still be deleted while it is shown. A file that
        /// cannot be decoded is skipped instead of aborting the rest. new Uri needs an absolute
        /// path, which GetAvatarList supplies through FullName.
        /// </summary>
        private void AddToAvatarList(string AFolder,bool AIsFactoryAvatar)
        {
            List<string> LAvatarList = new List<string>();
            GetAvatarList(AFolder, LAvatarList);
            foreach (string Filename in LAvatarList)
            {
                try
                {
                    CTAvatarInfo lAvatarInfo;
                    lAvatarInfo = new CTAvatarInfo();
                    lAvatarInfo.AvtImage.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(Filename), System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    lAvatarInfo.AvtFilename = Filename;
                    lAvatarInfo.IsFactoryAvatar = AIsFactoryAvatar;
                    lbAvatars.Items.Add(lAvatarInfo);
                }
                catch
                {
                    continue;
                }
            }
        }
        //assign to public because customer avatar may also use it
        public static bool CopyBitmapToJPG(System.Drawing.Bitmap ABitmap, string AFilename)
        {
            System.Drawing.Imaging.ImageCodecInfo lEncoderInfo = GetEncoderInfo("image/jpeg");
            if (ProductInfo.IsUsePngForProfileAvatar())
                lEncoderInfo = GetEncoderInfo("image/png");

            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter;
            System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);

            // Save the bitmap as a JPEG file with maximum quality
            myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, 100L);
            myEncoderParameters.Param[0] = myEncoderParameter;
            try
            {
                ABitmap.Save(AFilename, lEncoderInfo, myEncoderParameters);
            }
            catch
            {
            }
            return File.Exists(AFilename);
        }
        /// <summary>
        /// Linear search of the installed GDI+ encoders for an exact MIME type match; returns null
        /// when none matches.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; j++)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }
        /// <summary>
        /// When the folder is missing, it returns before clearing, so AList keeps whatever it held.
        /// Files are sorted oldest first by creation time and blacklisted names are removed. Any
        /// exception leaves AList holding only the entries added so far.
        /// </summary>
        public void GetAvatarList(string AFolder, List<string> AList)
        {
            if (!Directory.Exists(AFolder))
                return;
            AList.Clear();

            try
            {
                DirectoryInfo lhdInfo = new DirectoryInfo(AFolder);
                if(ProductInfo.IsUsePngForProfileAvatar())
                {
                    // fiList1 and fiList are instance fields, so each call overwrites the results
                    // left by the previous call.
                    fiList1 = lhdInfo.GetFiles("*.png");

					int icount = 0;
					for (int num = 0; num < fiList1.Length; num++)
					{
						// Skip hover variants, whose file names contain "over". Only the name is
						// tested, so a folder path holding "over" keeps its avatars.
						if (!fiList1[num].Name.Contains("over"))
						{
							icount++;
						}
					}

					// The first pass counts the files to keep, so this array is sized exactly and
					// the second pass fills every slot. For example, eighteen PNG factory files
					// with nine hover variants give nine entries.
					fiList = new FileInfo[icount];
					icount = 0;
					for (int num = 0; num < fiList1.Length; num++)
					{
						if (!fiList1[num].Name.Contains("over"))
						{
							fiList[icount] = fiList1[num];
							icount++;
						}
					}
				}
                else
					fiList = lhdInfo.GetFiles("*.jpg");
                //Sort the file 
                Array.Sort(fiList, new Comparison<FileInfo>(AvatarFileDateComparisonFunction));
                foreach (FileInfo fi in fiList)
                {
                    //get the ordered avatar list
                    bool avatarFavor = true;
                    // The file name is lowercased before it is compared, and the blacklist entries
                    // are all lowercase. A name matching any entry is left out.
                    foreach (string avr in AvatarBlackList)
                    {
                        if (fi.Name.ToLower() == avr)
                            avatarFavor = false;
                    }
                    if (avatarFavor)
                        AList.Add(fi.FullName);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Orders files by CreationTime, oldest first. Array.Sort is not stable, so files created
        /// at the same moment may appear in either order.
        /// </summary>
        private int AvatarFileDateComparisonFunction(System.IO.FileInfo fi1, System.IO.FileInfo fi2)
        {
            int ival = 0;
            if (fi1.CreationTime == fi2.CreationTime)
            {
                ival = 0;
            }
            else if (fi1.CreationTime > fi2.CreationTime)
            {
                ival = 1;
            }
            else
            {
                ival = -1;
            }
            return ival;
        }
        private void btnAvatarBrowse_Click(object sender, RoutedEventArgs e)
        {
            //preset file filter
            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            if (ProductInfo.IsUsePngForProfileAvatar())
            {
                // PNG mode accepts several image formats, while JPEG mode only offers .jpg files.
                openFileDlg.Filter = "Image files (*.jpg, *.jpeg, *.gif, *.png *.bmp) | *.jpg; *.jpeg; *.gif; *.png; *bmp";
            }
            else
            {
                openFileDlg.DefaultExt = ".jpg";
                openFileDlg.Filter = "JPG images (.jpg)|*.jpg";
            }
            
            //Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = openFileDlg.ShowDialog();
            if (result == true)
            {
                Bitmap lOriginBitmap;
                try
                {
                    lOriginBitmap = new Bitmap(openFileDlg.FileName);
                }
                catch
                {
                    // A file that cannot be decoded as an image is not added, as in AddToAvatarList.
                    return;
                }

				int width = lOriginBitmap.Width;
				int height = lOriginBitmap.Height;

				// Each side is capped at 144 separately, without keeping the aspect ratio. For
				// example, 300x200 becomes 144x144, and 100x400 becomes 100x144.
				int squareWidth = 144;
				int squareHeight = 144;

				if (width < 144)
					squareWidth = width;
				if (height < 144)
					squareHeight = height;

				Bitmap resized = new Bitmap(lOriginBitmap, squareWidth, squareHeight);
				// Disposing releases the lock on the chosen file.
				lOriginBitmap.Dispose();

				// The ellipse fills the whole bitmap, so a non-square result such as 100x144 is
				// clipped to an oval, not a circle.
				resized = CropToCircle(resized, Color.Transparent);

                // The new file goes into the user folder under a name from
                // Util.GetSaveGuidFullName, with AvatarBlackList passed along. The extension is
                // .png in PNG mode and .jpg otherwise.
                string lNewAvatar = Util.GetSaveGuidFullName(UserAvatarFolder, ".jpg", AvatarBlackList);
                if (ProductInfo.IsUsePngForProfileAvatar())
                    lNewAvatar = Util.GetSaveGuidFullName(UserAvatarFolder, ".png", AvatarBlackList);

                // On success the new item is appended, selected and scrolled into view. Selecting
                // it raises SelectionChanged, which updates the buttons and the hover image.
                // Because the new file has the latest creation time, it also ends up last when the
                // list is reloaded.
                if (CopyBitmapToJPG(resized, lNewAvatar))
                {
                    CTAvatarInfo lAvatarInfo;
                    lAvatarInfo = new CTAvatarInfo();
                    lAvatarInfo.AvtImage.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(lNewAvatar), System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                    lAvatarInfo.AvtFilename = lNewAvatar;
                    lAvatarInfo.IsFactoryAvatar = false;
                    lbAvatars.Items.Add(lAvatarInfo);
                    lbAvatars.SelectedItem = lAvatarInfo;
                    lbAvatars.ScrollIntoView(lAvatarInfo);
                    lbAvatars.Focus();
                }
            }
        }

		/// <summary>
		/// Builds a bitmap of the same size and pixel format, fills it with backGround, then clips
		/// drawing to the ellipse inscribed in the full bounds. The source is drawn unscaled at the
		/// origin, so only pixels inside that ellipse are copied.
		/// </summary>
		private static Bitmap CropToCircle(Bitmap srcImage, Color backGround)
		{
			Bitmap dstImage = new Bitmap(srcImage.Width, srcImage.Height, srcImage.PixelFormat);

			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(dstImage);

			Brush brush = new SolidBrush(backGround);
			g.FillRectangle(brush, 0, 0, dstImage.Width, dstImage.Height);
			brush.Dispose();

			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.AddEllipse(0, 0, dstImage.Width, dstImage.Height);
			g.SetClip(path);
			g.DrawImage(srcImage, 0, 0);
			g.Dispose();
			path.Dispose();
			// The caller replaces its bitmap with the result, so the source is released here.
			srcImage.Dispose();

			return dstImage;
		}
        private void btnAvatarOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true, which
            // GetAvatarFilename requires.
            DialogResult = true;
        }
        private void btnAvatarCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so
            // GetAvatarFilename reports no choice.
            Close();
        }
        private void gridDragMove_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only single clicks start a drag, so a double click on the grid does not begin
            // DragMove.
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }
        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void lbAvatars_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            EnableControlButtons();
        }
        /// <summary>
        /// Besides enabling the buttons, this swaps the selected item's image to its "_over.png"
        /// variant when that file exists, such as avatar_game.png to avatar_game_over.png. It then
        /// restores the previously selected item to its base image. Only the image source changes;
        /// AvtFilename keeps the base path, so the returned filename is never the hover file.
        /// </summary>
        private void EnableControlButtons()
        {
            if (lbAvatars.SelectedIndex >= 0)
            {
                btnAvatarOK.IsEnabled = true;
                btnAvatarDelete.IsEnabled = CheckCanDeleteSelectedAvatar();

                // Relies on the image source's string form being the file URI it was created from;
                // LocalPath turns it back into a file path.
                string lImgSrc2 = (lbAvatars.SelectedItem as CTAvatarInfo).AvtImage.Source.ToString();
                Uri lURI = new Uri(lImgSrc2);
                lImgSrc2 = lURI.LocalPath;

                string lNewPath = lImgSrc2.Replace(".png", "_over.png");
                if(File.Exists(lNewPath))
                    lImgSrc2 = lNewPath;
                (lbAvatars.SelectedItem as CTAvatarInfo).AvtImage.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(lImgSrc2), System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);

                // A stale index, for example one left over after an item was deleted, is reset
                // instead of being used to restore an image. lastSelected only moves forward when
                // the base file of the previous item exists. JPEG names contain no "_over", so
                // they always pass this check.
                if ((lastSelected == -1) || (lastSelected >= lbAvatars.Items.Count))
                {
                    lastSelected = lbAvatars.SelectedIndex;
                }
                else
                {
                    lImgSrc2 = (lbAvatars.Items[lastSelected] as CTAvatarInfo).AvtImage.Source.ToString();
                    lURI = new Uri(lImgSrc2);
                    lImgSrc2 = lURI.LocalPath;

                    if (lImgSrc2.Contains("_over.png"))
                        lImgSrc2 = lImgSrc2.Replace("_over.png", ".png");
                    if (File.Exists(lImgSrc2))
                    {
                        (lbAvatars.Items[lastSelected] as CTAvatarInfo).AvtImage.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(lImgSrc2), System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);

                        lastSelected = lbAvatars.SelectedIndex;
                    }
                }
            }
            else
            {
                btnAvatarOK.IsEnabled = false;
                btnAvatarDelete.IsEnabled = false;
            }
        }
        private void lbAvatars_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The Delete key uses the same rule as the Delete button: only user avatars can be
            // removed.
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                if (CheckCanDeleteSelectedAvatar())
                {
                    DeleteSelectedAvatar();
                }
            }
        }
        /// <summary>
        /// Returns true only for a selected avatar that came from the user folder. A cast failure
        /// is caught and gives false.
        /// </summary>
        private bool CheckCanDeleteSelectedAvatar()
        {
            bool lResult = false;

            if (lbAvatars.SelectedIndex >= 0)
            {
                try
                {
                    CTAvatarInfo lAvatarInfo = (CTAvatarInfo)lbAvatars.SelectedItem;
                    string lName = Path.GetFileName(lAvatarInfo.AvtFilename);
                    lResult = !lAvatarInfo.IsFactoryAvatar;
                }
                catch
                {
                }
            }

            return lResult;
        }
        /// <summary>
        /// The list item is removed only when the file is actually gone afterwards. Clearing the
        /// selection re-runs EnableControlButtons, which disables OK and Delete. A failed delete,
        /// such as a file in use, is logged with Util.PrintDebug and the item stays.
        /// </summary>
        private void DeleteSelectedAvatar()
        {
            if (lbAvatars.SelectedIndex >= 0)
            {
                CTAvatarInfo lAvatarInfo = (CTAvatarInfo)lbAvatars.SelectedItem;
                string lAvatarFullname = lAvatarInfo.AvtFilename;
                try
                {
                    File.Delete(lAvatarFullname);
                    if (!File.Exists(lAvatarFullname))
                    {
                        lbAvatars.Items.Remove(lAvatarInfo);
                        lbAvatars.SelectedIndex = -1;
                    }
                }
                catch (Exception e)
                {
                    Util.PrintDebug("Error when deleting avatar: " + e.Message);
                }
            }
        }
        private void btnAvatarDelete_Click(object sender, RoutedEventArgs e)
        {
            if (CheckCanDeleteSelectedAvatar())
            {
                DeleteSelectedAvatar();
            }
        }
    }
    public partial class AvatarDialog
    {
		/// <summary>
		/// Scratch arrays filled by GetAvatarList. fiList holds the files to list, and fiList1
		/// holds the unfiltered PNG matches.
		/// </summary>
		System.IO.FileInfo[] fiList;
		System.IO.FileInfo[] fiList1;

        /// <summary>
        /// One list entry: the avatar's full path, a 100x100 Image control showing it, and whether
        /// it came from the factory folder. EnableControlButtons may swap the image to a hover
        /// variant while AvtFilename keeps the base path.
        /// </summary>
        public class CTAvatarInfo
        {
            public string AvtFilename;
            private System.Windows.Controls.Image _AvtImage;
            public System.Windows.Controls.Image AvtImage 
            { 
                get 
                {
                    return _AvtImage;
                } 
                set
                {
                    _AvtImage = value;
                }
            }
            public CTAvatarInfo()
            {
                _AvtImage = new System.Windows.Controls.Image();
                _AvtImage.Width = 100;
                _AvtImage.Height = 100;
            }
            public bool IsFactoryAvatar
            {
                get
                {
                    return _IsFactoryAvatar;
                }
                set
                {
                    _IsFactoryAvatar = value;
                }
            }
            /// <summary>
            /// Defaults to false, so an entry counts as a deletable user avatar unless it is marked
            /// as factory.
            /// </summary>
            private bool _IsFactoryAvatar = false;
        }
    }
}
