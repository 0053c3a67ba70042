-- Schema of tvehicles.db, the local SQLite file the CaltaFen controllers open beside the plug-in
-- (Connection.getAppFolder). Every table and column the SQL of CaltaFen, CaltaFen/users and the
-- windows uses; the seed rows are the ones the code only ever updates.
-- Build the shipped file with: sqlite3 tvehicles.db < tvehicles.sql

CREATE TABLE params (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100) NOT NULL, value VARCHAR(255) NOT NULL DEFAULT '');

-- vehicle catalogue
CREATE TABLE vehicle_libraries (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(255) NOT NULL, last_updated DATETIME,
  is_available INTEGER NOT NULL DEFAULT 1, sort_order INTEGER NOT NULL DEFAULT 99, old_ids VARCHAR(255) DEFAULT '');
CREATE TABLE vehicle_pattern_status (id INTEGER PRIMARY KEY, name VARCHAR(100) NOT NULL DEFAULT '',
  color VARCHAR(20) NOT NULL DEFAULT '255,255,255', textcolor VARCHAR(20) NOT NULL DEFAULT '211,211,211');
CREATE TABLE vehicles (id INTEGER PRIMARY KEY AUTOINCREMENT, vehicle_library_id INTEGER NOT NULL,
  start VARCHAR(20) NOT NULL DEFAULT '', "end" VARCHAR(20) NOT NULL DEFAULT '',
  design_filename VARCHAR(255) NOT NULL DEFAULT '', design_file_path VARCHAR(255) NOT NULL DEFAULT '',
  unlocked INTEGER NOT NULL DEFAULT 0, published INTEGER NOT NULL DEFAULT 0, template_hash VARCHAR(64) NOT NULL DEFAULT '',
  designer_id INTEGER DEFAULT 0, part_number VARCHAR(100) NOT NULL DEFAULT '', software_notes TEXT, administrator_notes TEXT,
  status_id INTEGER DEFAULT 0, mod_date DATETIME, preview_modified DATETIME, last_publish_date DATETIME,
  created DATETIME, modified DATETIME, last_loaded_date DATETIME, is_deleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE vehicle_makes (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100) NOT NULL, vehicle_id INTEGER NOT NULL);
CREATE TABLE vehicle_models (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100) NOT NULL, vehicle_id INTEGER NOT NULL);
CREATE TABLE vehicle_trims (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100), vehicle_id INTEGER NOT NULL);
CREATE TABLE vehicle_types (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100), vehicle_id INTEGER NOT NULL);
CREATE TABLE vehicle_years (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(20) NOT NULL);
CREATE TABLE vehicle_previews (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(255), filename VARCHAR(255),
  preview_file_path VARCHAR(255), sqr_foot VARCHAR(50), part_number VARCHAR(100), vehicle_id INTEGER NOT NULL,
  preview_type INTEGER, modified DATETIME, created DATETIME);
CREATE TABLE vehicle_user_templates (id INTEGER PRIMARY KEY AUTOINCREMENT, vehicle_id INTEGER NOT NULL DEFAULT 0,
  filename VARCHAR(1024) NOT NULL, template_hash VARCHAR(64), hide INTEGER NOT NULL DEFAULT 0,
  is_pushed INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE vehicle_custom_tempate_access (id INTEGER PRIMARY KEY AUTOINCREMENT, vehicle_library_id INTEGER,
  template_hash VARCHAR(64), created DATETIME);
CREATE TABLE vehicle_notes (id INTEGER PRIMARY KEY AUTOINCREMENT, vehicle_id INTEGER NOT NULL, notes TEXT NOT NULL DEFAULT '',
  is_submitted INTEGER NOT NULL DEFAULT 0, is_pushed INTEGER NOT NULL DEFAULT 0, created DATETIME);
CREATE TABLE vehicle_load_logs (id INTEGER PRIMARY KEY AUTOINCREMENT, vehicle_id INTEGER DEFAULT 0, is_summary INTEGER NOT NULL DEFAULT 0,
  vehicle VARCHAR(255), is_valid INTEGER NOT NULL DEFAULT 1, message TEXT, load_count INTEGER, created DATETIME);
CREATE TABLE countries (id INTEGER PRIMARY KEY, name VARCHAR(100) NOT NULL);
CREATE TABLE regions (id INTEGER PRIMARY KEY, name VARCHAR(100) NOT NULL, country_id INTEGER NOT NULL DEFAULT 0);

-- cut logs
CREATE TABLE cache_activity_log (id INTEGER PRIMARY KEY AUTOINCREMENT, machine_sn VARCHAR(100) NOT NULL DEFAULT '', ip VARCHAR(50),
  activity TEXT NOT NULL DEFAULT '', type VARCHAR(40) NOT NULL DEFAULT '', is_pushed INTEGER NOT NULL DEFAULT 0,
  vehicle_id INTEGER NOT NULL DEFAULT 0, created DATETIME, make VARCHAR(100), model VARCHAR(100), trim VARCHAR(255),
  start_year VARCHAR(20), end_year VARCHAR(20), film_brand VARCHAR(100), film_type VARCHAR(100), film_name VARCHAR(100),
  film_width REAL, material_number VARCHAR(100), lot_number VARCHAR(100), box_number VARCHAR(100), material_cost_per_foot REAL,
  template_length REAL, template_width REAL, template_area_sq_ft REAL, waste_sq_ft REAL, spoilage_sq_ft REAL, efficiency REAL,
  remote_user_id INTEGER, number_of_parts INTEGER, pattern_names TEXT, vin VARCHAR(60), order_number VARCHAR(60),
  is_new_cut INTEGER, reason VARCHAR(200), flag_rate REAL, revenue REAL, rate_film_type VARCHAR(100), car_type VARCHAR(100));
CREATE TABLE vehicle_parts (id INTEGER PRIMARY KEY AUTOINCREMENT, cache_activity_log_id INTEGER NOT NULL, name VARCHAR(255),
  square_ft REAL, set_n1 VARCHAR(100), set_n2 VARCHAR(100), set_n3 VARCHAR(100), set_n4 VARCHAR(100), set_n5 VARCHAR(100));

-- film stock and rates
CREATE TABLE film_inventories (id INTEGER PRIMARY KEY AUTOINCREMENT, remote_id INTEGER NOT NULL, film_brand VARCHAR(100) NOT NULL DEFAULT '',
  film_type VARCHAR(100) NOT NULL DEFAULT '', film_name VARCHAR(100) NOT NULL DEFAULT '', lot_number VARCHAR(100) NOT NULL DEFAULT '',
  width REAL NOT NULL DEFAULT 0, original_roll_length REAL, length_remaining REAL, inventory_units REAL, box_number VARCHAR(100),
  material_number VARCHAR(100), square_ft_of_inventory REAL, roll_cost REAL, price_per_sq_ft REAL,
  is_locked INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE film_rates (id INTEGER PRIMARY KEY AUTOINCREMENT, remote_id INTEGER, film_type VARCHAR(100) NOT NULL DEFAULT '',
  car_type VARCHAR(100) NOT NULL DEFAULT '', revenue REAL DEFAULT 0, flag_rate REAL DEFAULT 0, created DATETIME, modified DATETIME);

-- film catalogue (brand > film type > film name > width > length)
CREATE TABLE brands (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100) NOT NULL, remote_id INTEGER,
  is_deleted INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE film_types (id INTEGER PRIMARY KEY AUTOINCREMENT, brand_id INTEGER NOT NULL DEFAULT 0, name VARCHAR(100) NOT NULL,
  remote_id INTEGER, is_deleted INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE film_names (id INTEGER PRIMARY KEY AUTOINCREMENT, film_type_id INTEGER NOT NULL DEFAULT 0, name VARCHAR(100) NOT NULL,
  remote_id INTEGER, is_deleted INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE film_widths (id INTEGER PRIMARY KEY AUTOINCREMENT, film_name_id INTEGER NOT NULL DEFAULT 0, value INTEGER NOT NULL DEFAULT 0,
  remote_id INTEGER, is_deleted INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE film_lengths (id INTEGER PRIMARY KEY AUTOINCREMENT, film_width_id INTEGER NOT NULL DEFAULT 0, value INTEGER NOT NULL DEFAULT 0,
  material_number INTEGER NOT NULL DEFAULT 0, remote_id INTEGER, is_deleted INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);

-- company, employees and their roles
CREATE TABLE customer_info (id INTEGER PRIMARY KEY, name VARCHAR(200) NOT NULL DEFAULT '', address VARCHAR(300) NOT NULL DEFAULT '',
  tracking_reporting INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);
CREATE TABLE roles (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100), remote_id INTEGER, is_deleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE permissions (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(100) NOT NULL DEFAULT '', constant VARCHAR(100) NOT NULL DEFAULT '',
  remote_id INTEGER, is_deleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE roles_permissions (id INTEGER PRIMARY KEY AUTOINCREMENT, role_id INTEGER NOT NULL, permission_id INTEGER NOT NULL);
CREATE TABLE users (id INTEGER PRIMARY KEY AUTOINCREMENT, remote_id INTEGER NOT NULL DEFAULT 0, first_name VARCHAR(100) NOT NULL DEFAULT '',
  last_name VARCHAR(100) NOT NULL DEFAULT '', username VARCHAR(100) NOT NULL, password VARCHAR(64) DEFAULT '',
  email VARCHAR(255) NOT NULL DEFAULT '', phone VARCHAR(50) NOT NULL DEFAULT '', role VARCHAR(20) DEFAULT 'User',
  role_id INTEGER DEFAULT 0, hourly_rate REAL DEFAULT 0, is_deleted INTEGER NOT NULL DEFAULT 0, created DATETIME, modified DATETIME);

-- Rows the code reads by name and only updates. db_version 1.3 is the layout above, so
-- VehicleDBStructureController.CheckForUpdates applies no change to it.
INSERT INTO params (id, name, value) VALUES (1, 'db_version', '1.3');
INSERT INTO params (name, value) VALUES ('database_setup_date', '');
INSERT INTO params (name, value) VALUES ('last_validation_check_date', '');
INSERT INTO params (name, value) VALUES ('film_inventory_updated', '');
INSERT INTO customer_info (id, name, address, tracking_reporting) VALUES (1, '', '', 0);
