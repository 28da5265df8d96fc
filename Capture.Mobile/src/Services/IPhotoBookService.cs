/*
 * Declares photo book creation and listing, either all books or those linked to one order.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
	public interface IPhotoBookService
	{
		/// <summary>
		/// Creation returns a list of responses rather than a single one.
		/// </summary>
		Task<List<CreatePhotoBookResponse>> CreatePhotoBook(CreateNewPhotoBook createPhotoBook);
		Task<List<PhotoBookDetail>> GetPhotoBooks();
		Task<List<PhotoBookDetail>> ListOrderPhotoBooks(Guid orderId);
	}
}
