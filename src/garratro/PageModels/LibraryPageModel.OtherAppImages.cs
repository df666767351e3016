/*
 * Commands for one part of a WPF library view model: a refresh that reloads both lists, toggles
 * for panel flags and a borrow record's expanded height, and file-dialog handlers that pick an
 * image for a new book or replace an existing book's image. All of them work through shared
 * observable properties, chiefly DisplayBooksList, DisplayBorrowList, PreviewSource and the image
 * button's text and colour. UpdateImage also reads SelectedDetail, so it needs a selected detail
 * before it runs.
 */
using System.Windows.Media;
using System.Net.NetworkInformation;
using SchoolUI.Models;
using SchoolUI.Services;
using static System.Net.Mime.MediaTypeNames;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace garratro.PageModels
{
    public partial class LibraryPageModel : ObservableObject
    {
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshBusy = true;
            // The busy flag is cleared in finally, so a load that throws cannot leave the refresh
            // indicator stuck on.
            try
            {
                // Both filters are emptied before loading, so the reloaded lists start without any
                // leftover filtering.
                FilterBorrowStudent = "";
                FilterBooks = "";
                DisplayBooksList = false;

                await LoadBooksAsync();

                DisplayBorrowList = true;

                await LoadBoBookAsync();
            }
            finally
            {
                IsRefreshBusy = false;
            }
        }

        [RelayCommand]
        void ToggleHeight(BorrowModel detail)
        {
            // Clicking the expanded record collapses it to 50 and clears the selection, and
            // clicking any other record expands that one to 200. So clicking one record twice
            // gives 200, then 50.
            if(detail == SelectedDetailTwo)
            {
                detail.GridHeight = 50;
                SelectedDetailTwo = null;
                IsDetailsVisibleTwo = false;

            }
            else
            {
                detail.GridHeight = 200;
                SelectedDetailTwo = detail;
                IsDetailsVisibleTwo = true;
            }
        }

		[RelayCommand]
        void ToggleBooksVisibility()
		{
            DisplayBooksList = !DisplayBooksList;
		}

        [RelayCommand]
        void ToggleActivityVisibility()
        {
             DisplayBorrowList = !DisplayBorrowList;
        }

        [RelayCommand]
        void ShowBookVisibility()
        {
            DisplayBooksList = false;
            DisplayBorrowList = false;
        }

		[RelayCommand]
		void ShowBorrowVisibility()
		{
			DisplayBorrowList = false;
			DisplayBooksList = false;
		}

		[RelayCommand]
        void ToggleBookFormVisibility()
        {
            DisplayBooksList = false;
            DisplayBorrowList = false;
        }

        [RelayCommand]
        void ToggleBorrowFormVisibility()
        {
            DisplayBooksList = false;
            DisplayBorrowList = false;
        }

        [RelayCommand]
        public async Task AddImageAsync()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp"
            };

            // ShowDialog returns a nullable bool, and only true (a file was confirmed) continues.
            // If the dialog is cancelled, nothing changes.
            if (dialog.ShowDialog() == true)
            {
                string photo = dialog.FileName;

                ImageSource = photo;

                using var stream = File.OpenRead(photo);
                // OnLoad decodes the whole image while the stream is open, so the bitmap stays
                // usable after the using declaration disposes the stream at the end of this block.
                PreviewSource = BitmapFrame.Create(
                    stream,
                    BitmapCreateOptions.None,
                    BitmapCacheOption.OnLoad);

                ImageButtonText = "Change Image";
                ImageButtonColor = Colors.Green;
            }

            // The method has no real asynchronous work, and this await only satisfies the async
            // Task signature.
            await Task.CompletedTask;
        }

        [RelayCommand]
        public async Task UpdateImage(BookModel book)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp"
            };

            if (dialog.ShowDialog() == true)
            {
                string photo = dialog.FileName;

                // The book's current file is removed, when it lies in the images folder and is not
                // the chosen file, before its path is replaced with the chosen file's path.
                if (File.Exists(book.ImageSource)
                    && Path.GetFullPath(book.ImageSource).StartsWith(Path.GetFullPath(App.ImagesFolder), StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(Path.GetFullPath(book.ImageSource), Path.GetFullPath(photo), StringComparison.OrdinalIgnoreCase))
                    File.Delete(book.ImageSource);

                book.ImageSource = photo;

                using var stream = File.OpenRead(photo);
                PreviewSource = BitmapFrame.Create(
                    stream,
                    BitmapCreateOptions.None,
                    BitmapCacheOption.OnLoad);

                ImageButtonText = "Change Image";
                ImageButtonColor = Colors.Green;
                // SelectedDetail is dereferenced here, so a null selection throws at this point.
                book.Image = SelectedDetail.Image;

                // The target path is built by plain concatenation, so ImagesFolder must end with
                // its own separator for the copy to land inside the folder.
                File.Copy(book.ImageSource, App.ImagesFolder + SelectedDetail.Image, overwrite: true);
            }

            await Task.CompletedTask;
        }
    }
}
