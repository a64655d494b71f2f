/*
 * Wrapper types carry category and content-category lists in JSON request and response bodies
 * through Newtonsoft attributes. Category responses use the key "value" and content-category
 * responses use "values". Most responses also have a single-item constructor that wraps one
 * element in a one-element list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AVAIL.Infrastructure.Models
{
	public class GetCategoriesResponse
	{
		/// <summary>
		/// Newtonsoft can fill this private setter because of the JsonProperty attribute; the
		/// parameterless constructor leaves it null.
		/// </summary>
		[JsonProperty("value")]
		public IEnumerable<Category> Values { get; private set; }

		public GetCategoriesResponse() { }
		public GetCategoriesResponse(IEnumerable<Category> values) => Values = values;
	}

	public class CreateCategoriesResponse
	{
		[JsonProperty("value")]
		public IEnumerable<Category> Value { get; set; }

		public CreateCategoriesResponse() { }
		public CreateCategoriesResponse(IEnumerable<Category> value) => Value = value;
		public CreateCategoriesResponse(Category value) => Value = new List<Category> { value };
    }

	public class GetContentCategoryResponse
	{
		/// <summary>
		/// The key here is "values", not the "value" used by the category responses, so clients
		/// must read the matching name.
		/// </summary>
		[JsonProperty("values")]
		public IEnumerable<ContentCategory>  Values { get; private set; }

		public GetContentCategoryResponse() { }
		public GetContentCategoryResponse(IEnumerable<ContentCategory> values) => Values = values;
		public GetContentCategoryResponse(ContentCategory value) : this(new List<ContentCategory> { value }) { }
	}

	public class CreateOrUpdateContentCategoryRequest
	{
		[JsonProperty("category_id")]
		public System.Guid CategoryId { get; set; }
	}

	public class CreateOrUpdateContentCategoryResponse
	{
		[JsonProperty("values")]
		public IEnumerable<ContentCategory> Values { get; set; }

		/// <summary>
		/// The parameterless form starts with an empty list. The enumerable constructor runs it
		/// first and then replaces the list, so passing null still ends with null.
		/// </summary>
		public CreateOrUpdateContentCategoryResponse() => Values = new List<ContentCategory>();
		public CreateOrUpdateContentCategoryResponse(IEnumerable<ContentCategory> values) : this() =>
			Values = values;
		public CreateOrUpdateContentCategoryResponse(ContentCategory value) : this(new List<ContentCategory> { value }) { }
	}

	public class UpdateCategoriesResponse
	{
		[JsonProperty("value")]
		public IEnumerable<Category> Value { get; private set; }

		public UpdateCategoriesResponse(IEnumerable<Category> value) => Value = value;
		public UpdateCategoriesResponse(Category value) : this(new List<Category> { value }) { }
		/// <summary>
		/// Defaults to an empty list rather than null, unlike GetCategoriesResponse.
		/// </summary>
		public UpdateCategoriesResponse() : this(new List<Category>()) { }
	}

	public class DeleteContentCategoryRequest
	{
		/// <summary>
		/// This has no JSON attribute and a private setter, so the value is set only through the
		/// constructor.
		/// </summary>
		public System.Guid CategoryId { get; private set; }
		public DeleteContentCategoryRequest(System.Guid categoryId) => CategoryId = categoryId;
	}

}
