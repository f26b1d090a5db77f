/*
 * Declares checks on an ID card number: format validation, age in months relative to a given time,
 * sex, and birth date parts.
 */
using System;

namespace SyreTia.Utility
{
    public interface IIDCardNo
    {
        bool IsCorrectFormat(string idCardNo);
        int GetAgeMonth(string idCardNo, DateTime now);
        int GetSex(string idCardNo);
        string GetYearOfBirth(string idCardNo);
        string GetMonthOfBirth(string idCardNo);
        string GetDateOfBirth(string idCardNo);
    }
}
