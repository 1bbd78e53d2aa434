/*
 * Looks up the custom operator template for a user and turns a template's department list into
 * department ids. Each method builds its own DataAccess for every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalleren.Net2.Timeline.Control
{
    public static class CustomOperatorData
    {
        public static int CustomOperatorTemplate(int userId)
        {
            var dataAccess = new DataAccess();

            return dataAccess.GetCustomOperatorTemplate(userId);
        }

        public static List<int> GetCustomOperatorDepartments(int templateId)
        {
            var dataAccess = new DataAccess();

            var templateDepartments = dataAccess.GetCustomOperatorDepartments(templateId);

            // split string about delimiter
            var arrayTemplateDepartments = templateDepartments.Split(new[] { '|' });

            // Each pipe-separated part is parsed as an int, so "3|7" yields [3, 7]; any part that
            // is not a whole number makes Convert.ToInt32 throw, and the exception reaches the
            // caller.
            return arrayTemplateDepartments.Select(dpt => Convert.ToInt32(dpt)).ToList();
        }
    }
}
