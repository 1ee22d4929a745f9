/*
 * Turns the flat rows of case-study fields into a display model. The rows whose HighestRank equals
 * the requested rank fill the top card. Title rows from every other rank become a scrolling list
 * of other case studies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorreRa.Models;

namespace TorreRa.CaseStudy
{
	public class CaseStudyWidgetBL
	{
		WebApiCall objWebApi = new WebApiCall();
		/// <summary>
		/// Splits the case-study rows into the card for the given rank and title entries for every
		/// other rank. If no row has that rank, the card has no site, file or title.
		/// </summary>
		public  CaseStudyDisplayModel ConvertCaseStudyWidgetObject(IList<CaseStudyModel> caseStudies,int Rank,string siteRefNo)
		{
			var filteredData = caseStudies;
			filteredData = filteredData.Where(x => x.HighestRank == Rank).ToList();
			// Every row of the chosen rank except its title becomes one formatted data line.
			var distincedData = filteredData.Where(p => p.DataFieldName != "Case Study Title").ToList();
			// This uses the unfiltered input, so each title row from another rank adds one list
			// entry.
			var otherCaseStudiesData = caseStudies.Where(x =>x.HighestRank != Rank&&x.DataFieldName == "Case Study Title").ToList();
			List<string> DataList = new List<string>();
			IList<OtherCaseStudiesModel> list = new List<OtherCaseStudiesModel>();
			foreach (CaseStudyModel cs in distincedData)
			{
				// Unit types 1000 and the default both put the value first, so "500" with unit
				// "kWh" gives "500 kWh". Type 2000 puts the unit first, and 3006 shows the value
				// alone.
				switch (cs.UnitTypeId)
				{
					case 1000: // $
						DataList.Add(cs.DataFieldValue + " " + cs.Unit);
						break;
					case 2000: // ton
						DataList.Add(cs.Unit + " " + cs.DataFieldValue);
						break;
					case 3006: // n/a
						DataList.Add(cs.DataFieldValue);
						break;
					default:
						DataList.Add(cs.DataFieldValue + " " + cs.Unit);
						break;
				}
				// When this matches, a second line is added after the formatted one for the same
				// row.
				if(cs.Unit == "Text" && cs.DataFieldValue == "Savings Note")
				{
					DataList.Add("Savings Note: " + cs.DataFieldValue);
				}

			}
            // The site name, file bytes and file name all come from the first row of the rank.
            // When no row matches, first is null and all three come out empty or null.
            CaseStudyModel first = filteredData.FirstOrDefault();
			string siteName = Convert.ToString(first?.siteName);
            byte[] filecontent = first?.fileContent;
			string filename =  Convert.ToString(first?.caseStudyFileName);
			string caseStudyTitle = Convert.ToString(filteredData.Where(p => p.DataFieldName == "Case Study Title").Select(p=>p.DataFieldValue).FirstOrDefault());
            CaseStudyTopGridDisplayModel topgrid = new CaseStudyTopGridDisplayModel
            {
                siteName = siteName,
                caseStudyTitle=caseStudyTitle,
                DataList = DataList,
                fileContent = filecontent,
                filename = filename

            };
			foreach (var p in otherCaseStudiesData)
			{
				list.Add(new OtherCaseStudiesModel()
				{
                    SiteName = string.IsNullOrEmpty(siteRefNo) ? p.siteName : "",
					Title = p.DataFieldValue,
					Rank = p.HighestRank
				});
			}
            return new CaseStudyDisplayModel
            {
				topGridModel = topgrid,
				scrollListModel = list
            };
		}
	}
}
