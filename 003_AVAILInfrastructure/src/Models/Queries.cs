namespace AVAIL.Infrastructure.Models
{

	/// <summary>
	/// Query for indicating if a content should or should not have the given property set to true
	/// </summary>
	public class BoolQuery : QueryBase
	{
		/// <summary>
		/// The field which should be compared to
		/// </summary>
		public string Field { get; set; }

		/// <summary>
		/// Determines if the value of the field should be true or not
		/// </summary>
		public bool Value { get; set; }
	}

	/// <summary>
	/// Tests if a content has the isflagged property set to to the given value
	/// </summary>
	public class IsFlaggedBoolQuery : BoolQuery
	{
		/// <summary>
		/// "isflagged" must match the field name the search backend expects. Value false selects
		/// content that is not flagged.
		/// </summary>
		public IsFlaggedBoolQuery(bool value)
		{
			Field = "isflagged";
			Value = value;
		}
	}

	/// <summary>
	/// Tests if a content has the hasrelatedcontent property with the given value
	/// </summary>
	public class HasRelatedContentBoolQuery : BoolQuery
	{
		public HasRelatedContentBoolQuery(bool value)
		{
			// "hasrelatedcontent" is the field name sent to the search backend, so it must match
			// that name exactly.
			Field = "hasrelatedcontent";
			Value = value;
		}
	}
}
