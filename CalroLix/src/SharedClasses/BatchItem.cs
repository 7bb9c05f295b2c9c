namespace SharedClasses
{
    using SQLite;
    using System;

    /// <summary>
    /// Batch Item.
    /// </summary>
    [Table("BatchItem")]
    public class BatchItem
    {
        /// <summary>
        /// Gets or sets Id of the batch item row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>
        /// Gets or sets Batch Item Id.
        /// </summary>
        public int BatchItemId { get; set; }

        /// <summary>
        /// Gets or sets Batch Id.
        /// </summary>
        public int BatchId { get; set; }

        /// <summary>
        /// Gets or sets Food Item Id.
        /// </summary>
        public int FoodItemId { get; set; }

        /// <summary>
        /// Gets or sets quantity.
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Gets or sets the change date of the batch item.
        /// </summary>
        public DateTimeOffset ChangeDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is batch is deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
