/*
 * Project roles with explicit numeric values and Turkish display labels that are read through
 * DescriptionAttribute.
 */
using System.ComponentModel;

namespace CalreRel.Core.Enums
{
    public enum ProjectRoles
    {
        [Description("Öğretmen")]
        Teacher = 10,

        [Description("Öğrenci")]
        Student = 20,

        /// <summary>
        /// Parent takes 25, between Student and Author, matching ClassRoomUserType.Parent.
        /// </summary>
        [Description("Veli")]
        Parent = 25,

        [Description("Yazar")]
        Author = 30,

        [Description("Yayın Yönetmeni")]
        PublishingDirector = 40,

        [Description("Bayi")]
        Dealer = 50,

        [Description("Görev Yöneticisi")]
        ClientTaskCreator = 60,

        [Description("Görev İcra Edici")]
        TaskEditor = 70,

        [Description("Uygulama Oluşturucu")]
        ExeCreator = 80,

        [Description("Sınav Başvuru Kontrolcüsü")]
        ExamApplyControler = 90,

        [Description("Kurum Yöneticisi")]
        SchoolManager = 100,

        /// <summary>
        /// This shares its label with Teacher, so mapping a label back to a role is ambiguous;
        /// SchoolStudent and Student do the same.
        /// </summary>
        [Description("Öğretmen")]
        SchoolTeacher = 105,

        [Description("Öğrenci")]
        SchoolStudent = 110,

        [Description("Müşteri Sistem Yöneticisi")]
        ClientAdministrator = 120,
    }
}
