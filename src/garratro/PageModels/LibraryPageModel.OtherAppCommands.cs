/*
 * Declares the library page's bindable commands and wires each one to its handler in the
 * constructor. It also holds the handler that saves a book's PDF to a location the user picks.
 * Data operations use async relay commands, while the USB and drive commands run synchronously.
 * DownloadBookAsync gets the bound book as its parameter and stops with a message if there is no
 * book or no linked PDF path. Otherwise it fetches the bytes through GetBin, asks where to save
 * them and writes the file there.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Models;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace garratro.PageModels
{
    public partial class LibraryPageModel : ObservableObject
    {
        public IAsyncRelayCommand LoadDataCommand { get; }

        public ICommand IssueBookCommand { get; }
        public ICommand ReturnBookCommand { get; }

        public ICommand AddBookCommand { get; }
        public ICommand DeleteBookCommand { get; }
        public ICommand SaveBookCommand { get; }

        public ICommand AddCategoryCommand { get; }
        public ICommand DeleteCategoryCommand { get; }

        public ICommand AddAuthorCommand { get; }
        public ICommand DeleteAuthorCommand { get; }
        public ICommand EditPublisherCommand { get; }

        public ICommand AddSupplierCommand { get; }
        public ICommand DeleteSupplierCommand { get; }

        public ICommand LinkUsbCommand { get; }
        public ICommand CheckDriveCommand { get; }
        public ICommand BrowseUsbCommand { get; }

        /// <summary>
        /// The setter raises PropertyChanged, so a view bound to DownloadBookCommand picks up a
        /// replacement command.
        /// </summary>
        public ICommand _downloadBookCommand;
        public ICommand DownloadBookCommand
        {
            get { return _downloadBookCommand; }
            set { _downloadBookCommand = value; OnPropertyChanged(); }
        }

        public LibraryPageModel()
        {
            LoadDataCommand = new AsyncRelayCommand(LoadDataAsync);

            IssueBookCommand = new AsyncRelayCommand(IssueSelectedBookAsync);
            ReturnBookCommand = new AsyncRelayCommand(ReturnSelectedBookAsync);

            AddBookCommand = new AsyncRelayCommand(AddBookAsync);
            DeleteBookCommand = new AsyncRelayCommand(DeleteBookAsync);
            SaveBookCommand = new AsyncRelayCommand(SaveBookAsync);

            AddCategoryCommand = new AsyncRelayCommand(AddCategoryAsync);
            DeleteCategoryCommand = new AsyncRelayCommand(DeleteCategoryAsync);

            AddAuthorCommand = new AsyncRelayCommand(AddAuthorAsync);
            DeleteAuthorCommand = new AsyncRelayCommand(DeleteAuthorAsync);
            EditPublisherCommand = new AsyncRelayCommand(EditPublisherAsync);

            AddSupplierCommand = new AsyncRelayCommand(AddSupplierAsync);
            DeleteSupplierCommand = new AsyncRelayCommand(DeleteSupplierAsync);

            LinkUsbCommand = new RelayCommand(LinkUsb);
            CheckDriveCommand = new RelayCommand(CheckNasDrive);
            BrowseUsbCommand = new RelayCommand(BrowseUsb);

            // The generic command passes its CommandParameter, cast to Book, into
            // DownloadBookAsync, so a missing parameter arrives as null and is caught by the first
            // check there.
            DownloadBookCommand = new AsyncRelayCommand<Book>(DownloadBookAsync);
        }

        private async Task DownloadBookAsync(Book? book)
        {
            if (book == null)
            {
                MessageBox.Show($"{book} not available to download", "Error", MessageBoxButton.OK);
                return;
            }

            // A null or empty path ends the method here, before any fetch is attempted.
            if (string.IsNullOrEmpty(book.PdfFilePath))
            {
                MessageBox.Show($"No PDF file linked to {book?.Title}.", "Error", MessageBoxButton.OK);
                return;
            }

            try
            {
                // A null result from GetBin is treated as the file being unavailable.
                byte[]? pdfBytes = await GetBin(book.PdfFilePath);
                
                if ( pdfBytes == null)
                {
                    MessageBox.Show("PDF file not available.", "Error", MessageBoxButton.OK);
                    return;
                }

                System.Diagnostics.Debug.Assert(pdfBytes is not null);
                // The suggested name is the title plus .pdf, so a book titled Algebra is offered
                // as Algebra.pdf, and the second filter still lets the user choose any file type.
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    FileName = $"{book.Title}.pdf",
                    Filter = "PDF Files (*.pdf)|*.pdf" + "|All Files (*.*)|*.*",
                };

                // ShowDialog returns a nullable bool, and only true lets the method continue, so
                // cancelling writes nothing and shows no message.
                if (saveFileDialog.ShowDialog() == true)
                {
                    var savePath = saveFileDialog.FileName;

                    // A missing target folder is created first so the write cannot fail for lack
                    // of a directory. GetDirectoryName returns null for a root path, and that case
                    // skips creation.
                    var directory = Path.GetDirectoryName(savePath);
                    if (directory != null && !Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // WriteAllBytes replaces any existing file at the chosen path.
                    File.WriteAllBytes(savePath, pdfBytes);
                    MessageBox.Show($"{book.Title} has been downloaded on your device successfully!", "Notification", MessageBoxButton.OK);
                }

            }
            catch (Exception ex)
            {
                // Failures from fetching, creating the folder or writing all end up here and are
                // shown to the user instead of escaping the command.
                MessageBox.Show($"{ex.Message}", "Error (Attempt to download the file only happens if you have a PDF file to download)", MessageBoxButton.OK);
            }
        }
    }
}
