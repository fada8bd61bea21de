/*
 * Maps patient documents between the business model and the local database table, with static
 * methods on top of the connection inherited from BaseDatabase. Reads filter rows by patient id
 * and copy each row into a new Document. Writes build a row from a Document and store it.
 * SaveAllAsync reconciles a list whose Ids are server ids with the local table. It first links
 * uploaded local rows to their server ids, then inserts only the documents not yet known locally.
 */
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Data;
using garbeRex.Patient.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbDocument = garbeRex.Patient.Data.Models.DbDocument;

namespace garbeRex.Patient.Business.Repositories
{
	public abstract class DocumentsRepository : BaseDatabase
	{
		public static async Task<int> CountAsync(int patientId)
		{
			return await DatabaseConnection.Table<DbDocument>().CountAsync(d => d.PatientId == patientId);
		}

		/// <summary>
		/// Deletes by primary key and reports true when at least one row was removed.
		/// </summary>
		public static async Task<bool> DeleteAsync(long id)
		{
			return await DatabaseConnection.DeleteAsync<DbDocument>(id) > 0;
		}

		public static async Task<List<Document>> GetAllAsync(int patientId)
		{
			List<DbDocument> dbDocuments = await DatabaseConnection.Table<DbDocument>().Where(d => d.PatientId == patientId).ToListAsync();
			var documents = new List<Document>();

			foreach (var dbDocument in dbDocuments)
			{
				var document = new Document
				{
					Id = dbDocument.Id,
					Name = dbDocument.Name,
					FileName = dbDocument.FileNameWithExtension,
					Observations = dbDocument.Observations,
					Medical = dbDocument.Medical,
					IsPublic = dbDocument.IsPublic,
					IssuedDate = dbDocument.IssuedDate,
					Issuer = dbDocument.Issuer,
					LastModified = dbDocument.LastModified,
					SyncDate = dbDocument.SyncDate,
					ServerId = dbDocument.ServerId
				};

				documents.Add(document);
			}

			return documents;
		}

		/// <summary>
		/// Rows with no SyncDate have never been uploaded.
		/// </summary>
		public static async Task<List<Document>> GetAllNotUploadedAsync(int patientId)
		{
			List<DbDocument> dbDocuments = await DatabaseConnection.Table<DbDocument>().Where(d => d.PatientId == patientId && d.SyncDate == null).ToListAsync();
			var documents = new List<Document>();

			foreach (var dbDocument in dbDocuments)
			{
				var document = new Document
				{
					Id = dbDocument.Id,
					Name = dbDocument.Name,
					FileName = dbDocument.FileNameWithExtension,
					Observations = dbDocument.Observations,
					Medical = dbDocument.Medical,
					IsPublic = dbDocument.IsPublic,
					IssuedDate = dbDocument.IssuedDate,
					Issuer = dbDocument.Issuer,
					LastModified = dbDocument.LastModified,
					SyncDate = dbDocument.SyncDate
				};

				documents.Add(document);
			}

			return documents;
		}

		public static async Task<bool> SaveAsync(Document document, int patientId)
		{
			var dbDocument = new DbDocument
			{
				PatientId = patientId,
				LastModified = document.LastModified,
				FileNameWithExtension = document.FileName,
				Name = document.Name,
				Medical = document.Medical,
				IsPublic = document.IsPublic,
				Observations = document.Observations,
				IssuedDate = document.IssuedDate,
				Issuer = document.Issuer
			};
			// The Id is read after the insert so the caller's Document refers to the stored row.
			int result = await DatabaseConnection.InsertAsync(dbDocument);
			document.Id = dbDocument.Id;

			return result > 0;
		}

		/// <summary>
		/// A null or empty list returns true without touching the database.
		/// </summary>
		public static async ValueTask<bool> SaveAllAsync(List<Document> documents, int patientId)
		{
			if (documents == null || documents.Count == 0)
			{
				return true;
			}

			// Locally created documents of this patient that were uploaded carry a SyncDate but
			// still have ServerId 0.
			List<DbDocument> oldDbDocuments = await DatabaseConnection.Table<DbDocument>().Where(d => d.PatientId == patientId && d.ServerId == 0 && d.SyncDate != null).ToListAsync();
			List<DbDocument> updatedDbDocuments = new List<DbDocument>();

			// Matching is by file name, and the first match wins when names repeat. Linking must
			// happen before the server id lookup below, or those documents would be inserted again
			// as duplicates.
			foreach (DbDocument oldDbDocument in oldDbDocuments)
			{
				var document = documents.FirstOrDefault(d => d.FileName == oldDbDocument.FileNameWithExtension);
				if (document != null)
				{
					oldDbDocument.ServerId = document.Id;
					updatedDbDocuments.Add(oldDbDocument);
				}
			}

			await DatabaseConnection.UpdateAllAsync(updatedDbDocuments, true);

			// Reads every row, not only this patient's, so a server id stored under any patient
			// counts as known.
			List<DbDocument> existingDbDocuments = await DatabaseConnection.Table<DbDocument>().ToListAsync();
			var dbDocumentsServerIds = existingDbDocuments.Select(d => d.ServerId).ToList();

			// Example: incoming Ids 5 and 7 with stored ServerIds 0 and 5 leave only document 7 to
			// insert.
			List<Document> newDocuments = documents.Where(n => !dbDocumentsServerIds.Contains(n.Id)).ToList();
			var dbDocuments = new List<DbDocument>();

			foreach (Document newDocument in newDocuments)
			{
				var dbDocument = new DbDocument
				{
					PatientId = patientId,
					LastModified = newDocument.IssuedDate ?? newDocument.LastModified,
					SyncDate = DateTime.Now,
					FileNameWithExtension = newDocument.FileName,
					Name = System.IO.Path.GetFileNameWithoutExtension(newDocument.FileName),
					Medical = newDocument.Medical,
					IsPublic = newDocument.IsPublic,
					Observations = newDocument.Observations,
					IssuedDate = newDocument.IssuedDate,
					Issuer = newDocument.Issuer,
					ServerId = newDocument.Id
				};

				dbDocuments.Add(dbDocument);
			}

			await DatabaseConnection.InsertAllAsync(dbDocuments, true);

			return true;
		}

		public static async Task<bool> UpdateAsync(Document document)
		{
			// Looks up by local Id, not ServerId. An unknown Id returns false with no write.
			DbDocument dbDocument = await DatabaseConnection.Table<DbDocument>().FirstOrDefaultAsync(d => d.Id == document.Id);

			if (dbDocument == null)
			{
				return false;
			}

			// Only these five columns are copied, and every other stored column keeps its value.
			dbDocument.Name = document.Name;
			dbDocument.FileNameWithExtension = document.FileName;
			dbDocument.SyncDate = document.SyncDate;
			dbDocument.ServerId = document.ServerId;
			dbDocument.MessageId = document.MessageId;

			return await DatabaseConnection.UpdateAsync(dbDocument) > 0;
		}
	}
}
