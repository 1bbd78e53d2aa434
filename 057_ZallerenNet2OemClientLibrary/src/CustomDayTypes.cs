/*
 * Wraps typed-dataset data about custom days for callers. CustomDaysView copies one custom-day row
 * into plain properties, and CustomDayTypes holds a custom-day-type set. That set can be read as
 * an ID-to-name dictionary or handed back as a general DataSet through IInternalSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Zalleren.Net2.OemClientLibrary
{
    class CustomDaysView : ICustomDaysView
    {
        /// <summary>
        /// Each column is read once here, so later edits to the row do not show in this view.
        /// </summary>
        public CustomDaysView(CustomDaysSet.CustomDaysRow thisItem)
        {
            this.HolidayID = thisItem.HolidayID;
            this.Date = thisItem.Date;
            this.Reference = thisItem.Reference;
            this.CustomDayTypeID = thisItem.CustomDayTypeID;
            this.Repeated = thisItem.Repeated;
            this.SentToACU = thisItem.SentToACU;
            this.CustomDayTypeName = thisItem.CustomDayTypeName;
        }


        public int HolidayID { get; set; }


        public DateTime Date { get; set; }


        public string Reference { get; set; }


        public int CustomDayTypeID { get; set; }


        public bool Repeated { get; set; }


        public bool SentToACU { get; set; }


        public string CustomDayTypeName { get; set; }


    }

    class CustomDayTypes: ICustomDayTypes, IInternalSet
    {
        public CustomDayTypes(CustomDayTypesSet newSet)
        {
            this.CustomDayTypesDataSource = newSet;
        }

        public CustomDayTypesSet CustomDayTypesDataSource { get; private set; }

        /// <summary>
        /// A new dictionary is built on every call and is empty for an empty table. ToDictionary
        /// throws if two rows share a CustomDayTypeID.
        /// </summary>
        public Dictionary<int, string> CustomDayTypesDictionary()
        {
            return CustomDayTypesDataSource.CustomDayTypes.Rows.Cast<CustomDayTypesSet.CustomDayTypesRow>()
                .ToDictionary(customDayTypesItem => customDayTypesItem.CustomDayTypeID, customDayTypesItem => customDayTypesItem.DayName);
        }
        /// <summary>
        /// Returns the same set object passed to the constructor, typed as DataSet.
        /// </summary>
        public DataSet InternalDataSource
        {
            get { return this.CustomDayTypesDataSource; }
        }

    }
}
