/*
 * Hands out UserControl pages. Login, the listed detail pages and any type whose name contains
 * "Form" are created fresh on every call. Every other page type is created once and kept in a
 * static dictionary keyed by type, so it keeps its state across navigations until RemovePage or
 * Clear drops it and the next GetPage builds a new one.
 */
using SchoolUI.Pages;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SchoolUI.Utilities
{
    public static class PageCacheService
    {
        private static readonly Dictionary<Type, UserControl> _pages = new();

        public static T GetPage<T>() where T : UserControl, new()
        {
            var type = typeof(T);

            // ===== NEW INSTANCE PAGES =====
            if (type == typeof(Login))
                return new T();
            if (type == typeof(SubjectDetail))
                return new T();
            if (type == typeof(StudentDetails))
                return new T();
            if (type == typeof(StaffDetailPage))
                return new T();
            if (type == typeof(SportDetail))
                return new T();
            if (type == typeof(YearDetail))
                return new T();

            // forms always new
            if (type.Name.Contains("Form"))
                return new T();

            // ===== CACHED PAGES =====
            if (_pages.ContainsKey(type))
                return (T)_pages[type];

            var page = new T();
            _pages[type] = page;

            return page;
        }

        public static void RemovePage<T>() where T : UserControl
        {
            _pages.Remove(typeof(T));
        }

        public static void Clear()
        {
            _pages.Clear();
        }
    }
}
