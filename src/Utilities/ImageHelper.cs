/*
 * Lets the user pick one image file and returns its bytes as Base64 inside an already completed
 * task, so all the work runs synchronously on the calling thread; a cancelled dialog or any
 * exception yields null.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.Utilities
{
    public static class ImageHelper
    {
        // Pick image and return Base64 string
        public static Task<string?> PickAndConvertToBase64Async()
        {
            try
            {
                var dlg = new OpenFileDialog
                {
                    Title = "Select Receipt Image",
                    Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp;*.gif",
                    Multiselect = false
                };

                if (dlg.ShowDialog() == true && !string.IsNullOrEmpty(dlg.FileName))
                {
                    // The bytes are encoded unchanged, so the string keeps the file's original
                    // format and size.
                    byte[] bytes = File.ReadAllBytes(dlg.FileName);
                    string base64 = Convert.ToBase64String(bytes);
                    return Task.FromResult<string?>(base64);
                }
            }
            catch (Exception)
            {
            }

            return Task.FromResult<string?>(null);
        }
    }
}
