/*
 * One uploaded CSV file, as GetCsvUploadsAsync returns it.
 */
using System;

namespace GalviRex.Models
{
    public class CsvUpload
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public DateTime UploadedAt { get; set; }
    }
}
