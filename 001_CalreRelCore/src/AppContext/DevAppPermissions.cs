using System;
using CalreRel.Core.Models.Account;

namespace CalreRel.Core.AppContext
{
    /// <summary>
    /// Each field pairs a module name with an action string. Only those two strings go into the
    /// Permission, so renaming a field does not change the right it stands for, but editing either
    /// string does. The same action under two modules, such as "ShowMenu" under "General" and under
    /// "Assignments", gives two separate rights. All instances are static readonly and are created
    /// once when the class is first used.
    /// </summary>
    public static class DevAppPermissions
    {
        /// <summary>
        /// This is the only right paired with the "General" module. It is a different right from
        /// the per-module ShowMenu entries further down.
        /// </summary>
        public static readonly Permission ShowAdminMenu = new Permission("General", "ShowMenu");

        //Sunum Modulü Yetkileri
        public static readonly Permission ShowBooks = new Permission("MobileApp", "Plugins.MobileApp.ShowBooks");

        // Sunum Modulündeki tüm kitaplara erişebilir.
        public static readonly Permission ShowAllBooks = new Permission("MobileApp", "Plugins.MobileApp.ShowAllBooks");

        // Görüntülediği herhangi bir kitabın indirilebilecek halini indirebilir.
        public static readonly Permission DownloadBook = new Permission("MobileApp", "Plugins.MobileApp.DownloadBook");

        // Görüntülediği herhangi bir kitaba çözüm videosu ekleyebilir. 
        public static readonly Permission AddSolutionVideo = new Permission("MobileApp", "Plugins.MobileApp.AddSolutionVideo");

        // Ekleme yetkisini haiz ise, eklediği çözüm videolarını yayınlayabilir.
        public static readonly Permission PublishSolutionVideo = new Permission("MobileApp", "Plugins.MobileApp.PublishSolutionVideo");

        // Ekleme, Yayınlama yetkisi al ise, eklediği çözüm videolarını silebilir.
        public static readonly Permission DeleteSoluitonVideo = new Permission("MobileApp", "Plugins.MobileApp.DeleteSoluitonVideo");

        // Kitabın çözümüne eklendiği videolardan kişi ekleyerek yetkilendirebilir. 
        public static readonly Permission ManageSolutionUser = new Permission("MobileApp", "Plugins.MobileApp.ManageSolutionUser");

        // Eklenen Kitabın çözümlerini btonu görünür olur.
        public static readonly Permission ViewSolutions = new Permission("MobileApp", "Plugins.MobileApp.ViewSolutions");

        // Kitabın tanıtımına erişebilir.
        public static readonly Permission ViewSampleBook = new Permission("MobileApp", "Plugins.MobileApp.ViewSampleBook");

        // Kitabın tanıtımını indirebilir.
        public static readonly Permission DownloadSampleBook = new Permission("MobileApp", "Plugins.MobileApp.DownloadSampleBook");

        // Ekleme yetkisini aldığında, kullanıcı kitabı indirme yetkisine şayet sahip ise bastığı tüm kitapların ayni tek bir dosayadan basılmasını sağlayabilir. 
        public static readonly Permission PrintSampleBook = new Permission("MobileApp", "Plugins.MobileApp.PrintSampleBook");

        // Aktiviteler butonu görünür olur.
        public static readonly Permission ViewActivities = new Permission("MobileApp", "Plugins.MobileApp.ViewActivities");

        // anasayfadan test çözümüne yetkili ise sonuc gormesını sağlar
        public static readonly Permission ViewExamResult = new Permission("MobileApp", "Plugins.MobileApp.ViewExamResult");

        // sayfanın kurumlarının sorumlulu ise kurum ekleyebilir
        public static readonly Permission AddSchool = new Permission("MySchool", "Plugins.MySchool.AddSchool");

        //Smart Board dashboard axcess yetkileri
        public static readonly Permission SmartBoardAdminRead = new Permission("SmartBoardAdmin", "Read");
        /// <summary>
        /// Rights using the plain CRUD verbs carry only the verb as the action. Plugin rights use a
        /// dotted action that repeats the module name, so both forms have to be kept exactly as
        /// written.
        /// </summary>
        public static readonly Permission SmartBoardAdminCreate = new Permission("SmartBoardAdmin", "Create");
        public static readonly Permission SmartBoardAdminUpdate = new Permission("SmartBoardAdmin", "Update");
        public static readonly Permission SmartBoardAdminDelete = new Permission("SmartBoardAdmin", "Delete");
        //Smart Board Yetkileri

        public static readonly Permission SmartBoardAdminShowMenu = new Permission("SmartBoardAdmin", "ShowMenu");

        //ExamApply Axcess Yetkileri
        public static readonly Permission ExamApplyRead = new Permission("ExamApply", "Read");
        /// <summary>
        /// This follows the same CRUD pattern as the other modules: a bare verb paired with
        /// "ExamApply".
        /// </summary>
        public static readonly Permission ExamApplyCreate = new Permission("ExamApply", "Create");
        public static readonly Permission ExamApplyUpdate = new Permission("ExamApply", "Update");
        public static readonly Permission ExamApplyDelete = new Permission("ExamApply", "Delete");
        //Exam Apply Yetkileri
        public static readonly Permission ExamApplyShowMenu = new Permission("ExamApply", "ShowMenu");

        //MySchool Axcess Yetkileri
        public static readonly Permission MySchoolRead = new Permission("MySchool", "Read");
        /// <summary>
        /// These share the "MySchool" module with the dotted plugin rights such as AddSchool. Only
        /// the action text tells them apart.
        /// </summary>
        public static readonly Permission MySchoolCreate = new Permission("MySchool", "Create");
        public static readonly Permission MySchoolUpdate = new Permission("MySchool", "Update");
        public static readonly Permission MySchoolDelete = new Permission("MySchool", "Delete");
        //MySchool Yetkileri
        public static readonly Permission MySchoolShowMenu = new Permission("MySchool", "ShowMenu");

        //school
        // Eklenen kurumlara sınıf ekleme yetkisi
        public static readonly Permission AddClassToSchool = new Permission("MySchool","Plugins.MySchool.AddClassToSchool");

        // Eklenen kurumlara sınıf sorumlusu ekleme yetkisi
        public static readonly Permission AddTeacherToSchool = new Permission("MySchool", "Plugins.MySchool.AddTeacherToSchool");

        // Eklenen kurumlara sınıflara öğrenci ekleme yetkisi
        public static readonly Permission AddStudentToSchool = new Permission("MySchool", "Plugins.MySchool.AddStudentToSchool");

        // Eklenen kurumlara Brans sorumlusu ekleme yetkisi
        public static readonly Permission AddSchoolManager = new Permission("MySchool", "Plugins.MySchool.AddSchoolManager");

        // Eklenen kurumlara kitap ekleme yetkisi
        public static readonly Permission AddBookToSchool = new Permission("MySchool", "Plugins.MySchool.AddBookToSchool");
        
        //TimeTable Axcess Yetkileri
        public static readonly Permission TimeTableCreate = new Permission("TimeTable","Create");
        public static readonly Permission TimeTableShow = new Permission("TimeTable","Read");
        /// <summary>
        /// The menu right for TimeTable sits with its access rights. Its action string is identical
        /// to the other modules' ShowMenu actions, and only the module makes it distinct.
        /// </summary>
        public static readonly Permission TimeTableShowMenu = new Permission("TimeTable", "ShowMenu");

        //TimeTable Yetkileri
        public static readonly Permission TimeTableShowLessonStatistics = new Permission("TimeTable", "Plugins.TimeTable.ShowLessonStatistics");

        //OnlineExam Axcess Yetkileri
        public static readonly Permission OnlineExamRead = new Permission("OnlineExam","Read");
        /// <summary>
        /// These are the bare-verb OnlineExam rights. The button-level OnlineExam rights further
        /// down use "Plugins.OnlineExam." actions under the same module.
        /// </summary>
        public static readonly Permission OnlineExamCreate = new Permission("OnlineExam", "Create");
        public static readonly Permission OnlineExamUpdate = new Permission("OnlineExam", "Update");
        public static readonly Permission OnlineExamDelete = new Permission("OnlineExam", "Delete");
        //OnlineExam Yetkileri
        public static readonly Permission OnlineExamShowMenu = new Permission("OnlineExam", "ShowMenu");

        // aktivitelerdeki butonlar
        //coklu sınav sonucundan detayı görebilmesi 
        public static readonly Permission OnlineExamViewExamResult = new Permission("OnlineExam", "Plugins.OnlineExam.ViewExamResult");

        // sınav sonucu listesinde export excel butonu 
        public static readonly Permission ExportExamResult = new Permission("OnlineExam", "Plugins.OnlineExam.ExportExamResult");   
        
        // sınav sonucu listesinde sil butonu 
        public static readonly Permission DeleteUserResult = new Permission("OnlineExam", "Plugins.OnlineExam.DeleteUserResult");   

        //SolveExam butonu görünür olur.
        public static readonly Permission SolveExam = new Permission("OnlineExam","Plugins.OnlineExam.SolveExam");

        //PlanExamForSchool butonu görünür olur.
        public static readonly Permission PlanExamForSchool = new Permission("OnlineExam", "Plugins.OnlineExam.PlanExamForSchool");
        
        //ManageParticipant butonu görünür olur.
        public static readonly Permission ManageParticipant = new Permission("OnlineExam", "Plugins.OnlineExam.ManageParticipant");
        
        //ManageExamTopicDistrubition butonu görünür olur.
        public static readonly Permission ManageExamTopicDistrubition = new Permission("OnlineExam", "Plugins.OnlineExam.ManageExamTopicDistrubition");

        //BatchScan butonu görünür olur.
        public static readonly Permission BatchScan = new Permission("OnlineExam", "Plugins.OnlineExam.BatchScan");

        //Assignments Axcess Yetkileri
        public static readonly Permission Read = new Permission("Assignments", "Read");
        /// <summary>
        /// These unqualified Read, Create, Update and Delete belong to the Assignments module. The
        /// nested classes below declare members with the same names, so inside those classes the
        /// nested ones take precedence. Outside them, DevAppPermissions.Read always means the
        /// Assignments right.
        /// </summary>
        public static readonly Permission Create = new Permission("Assignments", "Create");
        /// <summary>
        /// This is the update right for Assignments, with the module given as "Assignments" like
        /// the rest of this group.
        /// </summary>
        public static readonly Permission Update = new Permission("Assignments", "Update");
        /// <summary>
        /// This is the delete right for Assignments. Inside the nested classes, Delete refers to
        /// their own member instead.
        /// </summary>
        public static readonly Permission Delete = new Permission("Assignments", "Delete");
        //Assignments Yetkileri
        public static readonly Permission ShowMenu = new Permission("Assignments", "ShowMenu");
        //SolveAssignment Yetkileri
        public static readonly Permission SolveAssignment = new Permission("Assignments", PermiActions.SolveAssignment);

        //webapi
        // modner wew api 'den gelen yetkiler
        //Ayarlar sayfasındaki Mobil Optik toolbaritemi
        public static readonly Permission ShowMobilOptikOnToolBar = new Permission("WebApi", PermiActions.ShowMobilOptikOnToolBar);
        //Anasayfadaki Mobiloptik butonu
        public static readonly Permission ShowMobilOptikOnHome = new Permission("WebApi", PermiActions.ShowMobilOptikOnHome);
        //Ayarlar sayfasındaki Qrcode toolbaritemi
        public static readonly Permission ShowQrCodeOnToolBar = new Permission("WebApi", PermiActions.ShowQrCodeOnToolBar);
        //Anasayfadaki Qrcode butonu
        public static readonly Permission ShowQrCodeOnHome = new Permission("WebApi", PermiActions.ShowQrCodeOnHome);
        //Ayarlar sayfasındaki Kitaplar toolbaritemi
        public static readonly Permission ShowBooksMenu = new Permission("WebApi", PermiActions.ShowBooksMenu);
        //Ayarlar sayfasındaki Solutions toolbaritemi
        public static readonly Permission ShowSolutions = new Permission("WebApi", PermiActions.ShowSolutions);
        //Ayarlar sayfasındaki Sınavlar toolbaritemi
        public static readonly Permission ShowOnlineExams = new Permission("WebApi", PermiActions.ShowOnlineExams);
        //Ayarlar sayfasındaki Aktiviteler toolbaritemi
        public static readonly Permission ShowAppEvents = new Permission("WebApi", PermiActions.ShowAppEvents);
        //Ayarlar sayfasındaki Puan Hesala toolbaritemi
        public static readonly Permission ShowCalculatePoint = new Permission("WebApi", PermiActions.ShowCalculatePoint);
        //Ayarlar sayfasındaki iletişim toolbaritemi
        public static readonly Permission ShowContact = new Permission("WebApi", PermiActions.ShowContact);
        //Ayarlar sayfasındaki Sınıflar toolbaritemi
        public static readonly Permission ShowClassRooms = new Permission("WebApi", PermiActions.ShowClassRooms);
        //Ayarlar sayfasındaki Ödevler toolbaritemi
        public static readonly Permission ShowAssignments = new Permission("WebApi", PermiActions.ShowAssignments); 
        //Ayarlar sayfasındaki Raporlar toolbaritemi
        public static readonly Permission ShowStatistics = new Permission("WebApi", PermiActions.ShowStatistics);
        //Ayarlar sayfasındaki Akıllı Kitaplar toolbaritemi
        public static readonly Permission ShowSmartBooks = new Permission("WebApi", PermiActions.ShowSmartBooks);
        //Ayarlar sayfasındaki Etkinlik Kodları toolbaritemi
        public static readonly Permission ShowActivationCodes = new Permission("WebApi", PermiActions.ShowActivationCodes);
        //Ayarlar sayfasındaki Aanlatım Videoları toolbaritemi
        public static readonly Permission ShowVideoLessons = new Permission("WebApi", PermiActions.ShowVideoLessons);
        //Ayarlar sayfasındaki Sınav Çözümleri toolbaritemi
        public static readonly Permission ShowExamReports = new Permission("WebApi", PermiActions.ShowExamReports);
        /// <summary>
        /// This right is paired with the "WebApi" module, and its action text comes from
        /// PermiActions rather than a literal written here.
        /// </summary>
        public static readonly Permission ShowSchoolReports = new Permission("WebApi", PermiActions.ShowSchoolReports);
        /// <summary>
        /// The module here is "MobileApp", not "WebApi" as on the neighbouring entries, even though
        /// the action comes from PermiActions like the WebApi rights. Moving it to the WebApi group
        /// would change the module it pairs with.
        /// </summary>
        public static readonly Permission SolveTestOnApp = new Permission("MobileApp", PermiActions.SolveTestOnApp);

        //Bildirim Yetkileri
        public static class NotificationPermissions
        {
            /// <summary>
            /// Within NotificationPermissions, this Read hides the outer Assignments Read. Code
            /// here that needs the Assignments right has to qualify it as DevAppPermissions.Read.
            /// </summary>
            public static readonly Permission Read = new Permission("Notifications", "Read");
            public static readonly Permission Create = new Permission("Notifications", "Create");
            public static readonly Permission Update = new Permission("Notifications", "Update");
            public static readonly Permission Delete = new Permission("Notifications", "Delete");
            /// <summary>
            /// This is a plugin-specific notification right. Its action carries the full
            /// "Plugins.Notifications." prefix, unlike the bare CRUD verbs above it in the same
            /// module.
            /// </summary>
            public static readonly Permission CorporationNotification = new Permission("Notifications", "Plugins.Notifications.CorporationNotification");
            /// <summary>
            /// This is paired with the same module as CorporationNotification and differs from it
            /// only in the last part of the action.
            /// </summary>
            public static readonly Permission TeacherNotification = new Permission("Notifications", "Plugins.Notifications.TeacherNotification");
        }

        //Message Access Yetkileri
        public static class MessagePermission
        {
            /// <summary>
            /// As in NotificationPermissions, these names hide the outer Assignments members inside
            /// this class. Callers reach them as DevAppPermissions.MessagePermission.Read and so
            /// on.
            /// </summary>
            public static readonly Permission Read = new Permission("Messaging", "Read");
            public static readonly Permission Create = new Permission("Messaging", "Create");
            public static readonly Permission Update = new Permission("Messaging", "Update");
            public static readonly Permission Delete = new Permission("Messaging", "Delete");
            /// <summary>
            /// RemoveUser is the only dotted plugin action under "Messaging". The other messaging
            /// rights are bare CRUD verbs.
            /// </summary>
            public static readonly Permission RemoveUser = new Permission("Messaging", "Plugins.Messaging.RemoveUser");
        }
    }
}
