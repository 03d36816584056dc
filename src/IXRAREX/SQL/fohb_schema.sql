-- Tabulky databáze FOHB na hostingu (čte a zapisuje je aplikace přes SQL interface).
CREATE TABLE IF NOT EXISTS `fohb_config` (
  `conf_ItemName` VARCHAR(64) NOT NULL PRIMARY KEY,
  `conf_ItemValue` TEXT
);

CREATE TABLE IF NOT EXISTS `fohb_actions` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `request_action` VARCHAR(255) NOT NULL,
  `done` CHAR(1) NOT NULL DEFAULT '0'
);

CREATE TABLE IF NOT EXISTS `fohb_history` (
  `datetime` DATETIME NOT NULL,
  `pool_in` FLOAT, `pool_in_t` INT,
  `ext_in` FLOAT, `ext_in_t` INT,
  `heat_in` FLOAT, `heat_in_t` INT,
  `heat_out` FLOAT, `heat_out_t` INT,
  `out_in` FLOAT, `out_in_t` INT,
  `chip_t` FLOAT, `chip_t_t` INT
);

CREATE TABLE IF NOT EXISTS `fohb_saved_head` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `conf_name` VARCHAR(64) NOT NULL,
  `app_name` VARCHAR(16) NOT NULL,
  `saved` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS `fohb_saved_item` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `head_id` INT NOT NULL,
  `item_name` VARCHAR(16) NOT NULL,
  `item_value` TEXT,
  `saved` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP
);
