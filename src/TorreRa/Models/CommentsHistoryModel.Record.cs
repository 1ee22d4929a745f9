/*
 * One entry in an alert's comment history, mapped by Json.NET from keys that match each property
 * name. CommentID is a plain int, so a missing key gives 0. FalsePositive, KnownEvent,
 * SchedulerChanges and CurrentStatus are nullable ints, so missing values stay null instead of 0.
 * Threshold is text, and creation and update are each recorded with an author and a nullable date.
 */
using System;
using Newtonsoft.Json;

namespace TorreRa.Models
{
	public partial class CommentsHistoryModel
	{
		[JsonProperty(PropertyName = "CommentID")]
		public int CommentID { get; set; }
		[JsonProperty(PropertyName = "ID")]
		public Nullable<int> ID { get; set; }
		[JsonProperty(PropertyName = "AlertID")]
		public Nullable<int> AlertID { get; set; }
		[JsonProperty(PropertyName = "FalsePositive")]
		public Nullable<int> FalsePositive { get; set; }
		[JsonProperty(PropertyName = "KnownEvent")]
		public Nullable<int> KnownEvent { get; set; }
		[JsonProperty(PropertyName = "SchedulerChanges")]
		public Nullable<int> SchedulerChanges { get; set; }
		[JsonProperty(PropertyName = "CurrentStatus")]
		public Nullable<int> CurrentStatus { get; set; }
		[JsonProperty(PropertyName = "UserComments")]
		public string UserComments { get; set; }
		[JsonProperty(PropertyName = "Threshold")]
		public string Threshold { get; set; }
		[JsonProperty(PropertyName = "CreatedBy")]
		public string CreatedBy { get; set; }
		[JsonProperty(PropertyName = "CreatedDate")]
		public Nullable<System.DateTime> CreatedDate { get; set; }
		[JsonProperty(PropertyName = "UpdatedBy")]
		public string UpdatedBy { get; set; }
		[JsonProperty(PropertyName = "UpdatedDate")]
		public Nullable<System.DateTime> UpdatedDate { get; set; }
	}
}
